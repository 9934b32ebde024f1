/*
 * Checks what the example scene does at start and at screen level: the screen finds the manager,
 * each screen answers its actions with a failure before anyone signs in, panel buttons switch
 * panels, and the back key quits.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
  [Fact]
  public void StartFindsTheManagerSubscribesEveryScreenAndColoursThePermissions()
  {
    var screen = GameObject.Find("TestAdok").GetComponent<TestAdok>();
    Assert.Same(Adok, screen.adok);
    Assert.Equal(screen.NoPermition, screen.PhoneStateStateBtn.GetComponent<Button>().colors);
    // Nobody is signed in yet, so each action still gets a reply, a failure, from its screen.
    Do("TestAdok.CheckMultiUser", "Register.RegisterPlayer", "SetInfo.ChangeNickName", "RegFuncs.LogOut");
    Assert.Equal("getMultiUserResult: checkFailed", Shown("TestAdok.txtResult2"));
    Assert.Equal("RegisterResult:registerFailed", Shown("Register.txtResult"));
    Assert.Equal("changeNickNameResult: changeFailed", Shown("SetInfo.txtResult"));
    Assert.StartsWith("LogOutResult: logOutFailed", Shown("RegFuncs.txtResult"));
  }

  [Fact]
  public void EachPanelButtonShowsOnlyItsPanel()
  {
    foreach (var panel in new[] { "Reg", "Data", "Lead", "Adv", "Leagues", "Main" })
    {
      Do("TestAdok.GoTo" + panel);
      // After each GoTo, exactly one active object starting with pnl remains, and it is the one
      // named.
      Assert.Equal(new[] { "pnl" + panel }, GameObject.all.Where(g => g.name.StartsWith("pnl") && g.activeSelf).Select(g => g.name));
    }
  }

  [Fact]
  public void BackKeyQuits()
  {
    Do("TestAdok.GoToLead");
    Assert.False(Application.quitting);
    // Changing panels leaves quitting false, and only the escape step sets it.
    Do("escape");
    Assert.True(Application.quitting);
  }
}

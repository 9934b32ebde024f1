using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
  [Fact]
  public void StartFindsTheManagerSubscribesEveryScreenAndColoursThePermissions()
  {
    var screen = GameObject.Find("TestAdok").GetComponent<TestAdok>();
    Assert.Same(GameObject.Find("ADokManager").GetComponent<ADokManager>(), screen.adok);
    Assert.Equal(screen.NoPermition, screen.PhoneStateStateBtn.GetComponent<Button>().colors);
    Do("TestAdok.GetDate", "Register.RegisterPlayer", "SetInfo.ChangeNickName", "RegFuncs.LogOut");
    Assert.Equal("getDateResults:dateSuccess " + DateTime.Now.ToString("yyyy-MM-dd"), Shown("TestAdok.txtResult"));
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
      Assert.Equal(new[] { "pnl" + panel }, GameObject.all.Where(g => g.name.StartsWith("pnl") && g.activeSelf).Select(g => g.name));
    }
  }

  [Fact]
  public void BackKeyQuits()
  {
    Do("TestAdok.GoToLead");
    Assert.False(Application.quitting);
    Do("escape");
    Assert.True(Application.quitting);
  }
}

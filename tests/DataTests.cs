/*
 * Checks the data side of the example scene against the local server: values saved with and
 * without sync, leaderboard paging and own rank, leagues, server date and time, and how a second
 * device signed into the same account is detected.
 */
using UnityEngine;
using Xunit;

public class DataTests : SceneTest
{
  [Fact]
  public void DataIsKeptSyncedClearedAndFetched()
  {
    SignUp("ali");
    // The screen's score reads back as 12 before any sync, and gems stays empty.
    Do("TestAdok.SetDataNoSync", "TestAdok.GetData");
    Assert.Equal("score:12 gems:", Shown("TestAdok.txtResult"));
    // Clearing the cache empties the local copy even after a sync. GetLastData then brings the
    // synced value back from the server.
    Do("TestAdok.ClearCatch", "TestAdok.SetDataSync", "TestAdok.ClearCatch", "TestAdok.GetData");
    Assert.Equal("score: gems:", Shown("TestAdok.txtResult"));
    Do("TestAdok.GetLastData", "TestAdok.GetData");
    Assert.Equal("score:12 gems:", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void LeaderboardPagesAndMyRank()
  {
    // Player i saves score i, and the i-th sign-up is named player{i}, so player11 tops the board.
    for (var i = 1; i <= 11; i++)
    {
      SignUp("p" + i);
      Adok.SetData("score", i.ToString(), ADokManager.SyncType.holdSync);
      Do("TestAdok.SyncNow");
    }
    // Two Next steps end on a page holding only rank 11, the lowest score. Two Pre steps return to
    // a page that starts with the two highest scores.
    Do("TestAdok.GetDataLeaderboard", "TestAdok.GetDataLeaderboardNext", "TestAdok.GetDataLeaderboardNext");
    Assert.Equal("LeaderResults:leaderSuccess 11. player1 1", Shown("TestAdok.txtResult"));
    Do("TestAdok.GetDataLeaderboardPre", "TestAdok.GetDataLeaderboardPre");
    Assert.StartsWith("LeaderResults:leaderSuccess 1. player11 11\n2. player10 10\n", Shown("TestAdok.txtResult"));
    // Exact page 1 already shows rank 11 and not the top of the board.
    Do("TestAdok.txtPageNo 1", "TestAdok.GetDataLeaderboardExact");
    Assert.Equal("LeaderResults:leaderSuccess 11. player1 1", Shown("TestAdok.txtResult"));
    // The last signed-in player, p11, has the top score, so own rank is 1.
    Do("TestAdok.GetDataMyLeaderboard");
    Assert.Equal("myLeaderResults:leaderSuccess 1. player11 11", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void LeaguesBuildOneButtonEach()
  {
    SignUp("ali");
    Do("TestAdok.GetLeague", "TestAdok.GetLeague");
    // GetLeague runs twice, yet only three active league buttons exist.
    var buttons = GameObject.all.FindAll(g => g.name == "refLeabueBtn(Clone)" && g.activeSelf);
    Assert.Equal(3, buttons.Count);
    Assert.StartsWith("league Data: Weekly run", buttons[0].GetComponent<EachLeaguePlace>().txtData.text);
  }

  [Fact]
  public void DateAndTimeComeFromTheServer()
  {
    Do("TestAdok.GetTime");
    // Only the shape of the time is checked. The date is compared with the test machine's local
    // date.
    Assert.Matches(@"^getTimeResults:timeSuccess \d\d:\d\d:\d\d$", Shown("TestAdok.txtResult"));
    Do("TestAdok.GetDate");
    Assert.Equal("getDateResults:dateSuccess " + DateTime.Now.ToString("yyyy-MM-dd"), Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void SecondSignInMakesTheFirstPhoneMultiUser()
  {
    SignUp("ali");
    // Keeps the first scene's screen before a new scene is built. Re-adding it to GameObject.all
    // under another name lets Do drive both devices.
    var firstPhone = GameObject.Find("TestAdok");
    Scene.Build(address);
    SignUp("ali");
    firstPhone.name = "FirstPhone";
    GameObject.all.Add(firstPhone);
    // The later sign-in reads singleUser, and the earlier device reads multiUser.
    Do("TestAdok.CheckMultiUser", "FirstPhone.CheckMultiUser");
    Assert.Equal("getMultiUserResult: singleUser", Shown("TestAdok.txtResult2"));
    Assert.Equal("getMultiUserResult: multiUser", Shown("FirstPhone.txtResult2"));
  }
}

/*
 * Runs the account flows of the example scene against a local game server: phone sign-up with an
 * SMS code, sign-up by user name, nickname and user-name changes, a phone change, referral codes
 * and log-out. Each test drives the scene through Do steps and reads results from on-screen text
 * fields with Shown.
 */
using Xunit;

public class AccountTests : SceneTest
{
  [Fact]
  public void PhoneSignUpTakesOnlyTheSentCode()
  {
    // A code of 1 is expected to fail. The real code is only known once the server prints it to
    // the console, where Sms finds it.
    Do("Register.txtPhoneNo 0912", "Register.RegisterPlayer", "Register.txtCodeTaied 1", "Register.CheckCodeTaied");
    Assert.Equal("CodeTaiedResult:codeTaiedFailed", Shown("Register.txtResult"));
    // Resending right away is answered with a wait of 60 instead of a fresh send.
    Do("Register.ResendCodeTaied");
    Assert.Equal("CodeTaiedResult:codeWait --- mustWaitTime:60", Shown("Register.txtResult"));
    // Sms takes the last code printed for 0912. A correct check signs in a new player with id 1,
    // nickname player1 and an empty user name.
    Do("Register.txtCodeTaied " + Sms("0912"), "Register.CheckCodeTaied", "RegFuncs.getUserInfoRegister");
    Assert.Equal("playerId: 1 nickName:player1 userName:", Shown("RegFuncs.txtResult"));
  }

  [Fact]
  public void UserNameSignUpNeedsTheSamePasswordAndShowsTheQuestionShaped()
  {
    // The manager is called directly with two differing password arguments, and no scene step runs
    // first.
    Adok.RegisterPlayer("ali", "pw", "other", "");
    Assert.Equal("RegisterResult:registerFailed", Shown("Register.txtResult"));
    SignUp("ali");
    // Registering ali again with another password is refused. Fetching the security question still
    // fills its field with the expected shaped text.
    Do("Register.txtPass bad", "Register.RegisterPlayerWithuserPass", "Register.GetSecurityQuestion");
    Assert.Equal("RegisterResult:registerFailed", Shown("Register.txtResult"));
    Assert.Equal("؟ﺖﺴﯿﭼ ﺎﻤﺷ ﻢﻠﻌﻣ ﻦﯿﻟﻭﺍ ﻡﺎﻧ", Shown("Register.txtSecurityQuestion"));
  }

  [Fact]
  public void NicknameChangesButNotToEmpty()
  {
    SignUp("ali");
    // The nickname input is still empty here, so the change must fail.
    Do("SetInfo.ChangeNickName");
    Assert.Equal("changeNickNameResult: changeFailed", Shown("SetInfo.txtResult"));
    // After a valid change, getUserInfo shows the new nickname next to the user name from SignUp.
    Do("SetInfo.inpNickName Sara", "SetInfo.ChangeNickName", "TestAdok.getUserInfo");
    Assert.Equal("playerId: 1 nickName:Sara userName:ali", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void UserNameTakenByAnotherIsRefused()
  {
    SignUp("ali");
    SignUp("reza");
    // reza signed up last and is the one renaming, so taking ali's name is refused. Id 2 and
    // nickname player2 show that the later rename applied to reza.
    Do("SetInfo.inpUserName ali", "SetInfo.ChangeUsername");
    Assert.Equal("ChangeUsernameResult: changeFailed", Shown("SetInfo.txtResult"));
    Do("SetInfo.inpUserName sina", "SetInfo.ChangeUsername", "TestAdok.getUserInfo");
    Assert.Equal("playerId: 2 nickName:player2 userName:sina", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void ChangedPhoneSignsInTheSamePlayer()
  {
    SignUp("ali");
    // The new number is confirmed with the code sent to it. After that, a phone sign-in with 0935
    // resolves to the existing player 1 instead of creating a new one.
    Do("SetInfo.inpPhoneno 0935", "SetInfo.SetPhoneNoChange");
    Do("SetInfo.inpcodeTaied " + Sms("0935"), "SetInfo.setCodeTaied");
    Do("Register.txtPhoneNo 0935", "Register.RegisterPlayer");
    Do("Register.txtCodeTaied " + Sms("0935"), "Register.CheckCodeTaied", "TestAdok.getUserInfo");
    Assert.Equal("playerId: 1 nickName:player1 userName:ali", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void ReferralIsCountedOnceAndRewardedOnce()
  {
    SignUp("ali");
    // The code is read while ali is signed in, so it is ali's referral code.
    var code = Adok.GetCodeMoaref();
    SignUp("reza");
    // reza entering reza's own code is refused.
    Do("RegFuncs.inpCodeMoaref " + Adok.GetCodeMoaref(), "RegFuncs.SetCodeMoaref");
    Assert.Equal("CodeMoarefResult: setFailed", Shown("RegFuncs.txtResult"));
    Do("RegFuncs.inpCodeMoaref " + code, "RegFuncs.SetCodeMoaref");
    Do("RegFuncs.SetCodeMoaref");
    // ali's code is accepted the first time, so repeating the same step fails.
    Assert.Equal("CodeMoarefResult: setFailed", Shown("RegFuncs.txtResult"));
    // Back as ali, the reward covers the one referral. Afterwards the pending count drops to 0
    // while the all-time count stays at 1.
    SignUp("ali");
    Do("RegFuncs.SetMoarefiReward");
    Assert.Equal("MoarefiSetRewardResult: getSuccess count:1", Shown("RegFuncs.txtResult"));
    Do("RegFuncs.GetMoarefiCount");
    Assert.Equal("MoarefiCountResult: getSuccess count:0", Shown("RegFuncs.txtResult"));
    Do("RegFuncs.GetMoarefiCountAll");
    Assert.Equal("MoarefiCountAllResult: getSuccess count:1", Shown("RegFuncs.txtResult"));
  }

  [Fact]
  public void LogOutForgetsThePlayer()
  {
    SignUp("ali");
    // LogOut shows empty player fields. A nickname change after it fails because no player is
    // signed in.
    Do("RegFuncs.LogOut", "SetInfo.inpNickName Sara", "SetInfo.ChangeNickName");
    Assert.Equal("LogOutResult: logOutSuccess --- playerId:  nickName: userName:", Shown("RegFuncs.txtResult"));
    Assert.Equal("changeNickNameResult: changeFailed", Shown("SetInfo.txtResult"));
  }
}

/*
 * Client side of a form-over-HTTP game service: each request method posts its fields plus the
 * player's token to serverAddress followed by an action name, and reports the outcome only through
 * a C# event carrying an enum. Most requests go through Call, which awaits Ask (Send, then JSON
 * parsing into Reply), lets a keep step copy parts of the reply into fields such as player, the
 * referral counts or the leaderboard text, then raises the event, so getters called from a
 * listener already see the new values. A phone number given to RegisterPlayer or SetPhoneNo stays
 * in lastPhone for the later code check and resend. Game data, permissions, the video ad and the
 * avatar are handled locally or through Permission, VideoAd and Phone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;

/// <summary>
/// The SDK's manager. Each server call posts to serverAddress, and its event fires when the reply is read.
/// The player, the local game data and the avatar live here.
/// </summary>
public class ADokManager : MonoBehaviour
{
  /// <summary>
  /// Call turns success into the value 0 and failure into 1, so in every enum it is used with the
  /// success value must stay first and the failure value second. CodeTaiedResult's last two values
  /// come only from ResendCodeTaied.
  /// </summary>
  public enum RegisterResult { registerSuccess, registerFailed }
  public enum CodeTaiedResult { codeTaiedSuccess, codeTaiedFailed, codeSent, codeWait }
  public enum ChangeNickNameResult { changeSuccess, changeFailed }
  public enum ChangeUsernameResult { changeSuccess, changeFailed }
  public enum SetPhoneNoResult { codeSent, setFailed }
  public enum CodeMoarefResult { setSuccess, setFailed }
  public enum MoarefiCountResult { getSuccess, getFailed }
  public enum LogOutResult { logOutSuccess, logOutFailed }
  public enum SyncType { holdSync }
  public enum SyncResults { syncSuccess, syncFailed }
  public enum TimePeriod { Daily }
  public enum LeaderResults { leaderSuccess, leaderFailed }
  public enum GetDateResults { dateSuccess, dateFailed }
  public enum GetTimeResults { timeSuccess, timeFailed }
  public enum MultiUserResult { singleUser, multiUser, checkFailed }
  public enum GetLeagueResult { donwSuccess, donwFailed }
  public enum AdvsResults { advFinished, advSkipped }

  [Serializable] public class Reward { public string name, des; }
  [Serializable] public class Join { public string joinDate, joinTime; }
  [Serializable] public class League { public string id, name, des, myCount; public Join[] join; public Reward[] Rewards; }
  [Serializable] public class Leagues { public string result; public League[] active, commingSoon, ended; }
  /// <summary>
  /// One shape serves every reply: fields absent from a reply's JSON keep their defaults, so each
  /// caller reads only what its action returns, such as count for the referral calls.
  /// </summary>
  [Serializable] public class Reply { public string id, nickname, username, token, code, text, date, time; public int delay, count, page; public bool multi; public string[] keys, values; }

  public event Action<RegisterResult> OnRegisterChange;
  public event Action<CodeTaiedResult> OnCodeTaiedChange;
  public event Action<CodeTaiedResult> OnResendCodeTaiedChange;
  public event Action<ChangeNickNameResult> OnChangeNickName;
  public event Action<ChangeUsernameResult> OnChangeUsernameChange;
  public event Action<SetPhoneNoResult> OnSetPhoneNoChange;
  public event Action<CodeTaiedResult> OnCodeTaiedSetPhoneNoChange;
  public event Action<CodeMoarefResult> OnCodeMoarefChange;
  public event Action<MoarefiCountResult> OnMoarefiCountChange;
  public event Action<MoarefiCountResult> OnMoarefiCountAllChange;
  public event Action<MoarefiCountResult> OnMoarefiSetRewardChange;
  public event Action<LogOutResult> OnLogOutChange;
  public event Action<SyncResults> OnSyncChange;
  public event Action<SyncResults> OnSyncGetChange;
  public event Action<LeaderResults> OnLeaderChange;
  public event Action<LeaderResults> OnMyLeaderChange;
  public event Action<GetDateResults> OnGetDateChange;
  public event Action<GetTimeResults> OnGetTimeChange;
  public event Action<MultiUserResult> OnMultiUserChange;
  public event Action<GetLeagueResult> OnGetLeagues;
  public event Action<AdvsResults> OnVideoAdvShowEnd;

  public string serverAddress;
  public string securityQuestion = "نام اولین معلم شما چیست؟";

  public float delayNeeded;
  public string curDate, curTime, leaderText, myleaderText, LeaguesResultJsonString;
  public Leagues MyLeagues;

  const string PhoneState = "android.permission.READ_PHONE_STATE";
  static readonly HttpClient http = new HttpClient();
  /// <summary>
  /// Replaced wholesale by the reply of a successful login or code check and reset by a successful
  /// LogOut; its token goes with every request.
  /// </summary>
  Reply player = new();
  /// <summary>
  /// lastPhone links a request that sends a code to the later check and resend calls; leaderKey
  /// lets the page calls reuse the key given to GetLeaderBoard.
  /// </summary>
  string lastPhone = "", leaderKey = "";
  int leaderPage, moarefiCount, moarefiCountAll, moarefiRewardCount;
  Dictionary<string, string> data = new();
  Texture2D avatar;

  /// <summary>The reply's text, or null when the request fails or the server refuses it.</summary>
  async Task<string> Send(string action, params (string key, string value)[] values)
  {
    var form = values.Append(("token", player.token)).Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2));
    try
    {
      var response = await http.PostAsync(serverAddress + action, new FormUrlEncodedContent(form));
      // A refusing status and a failed connection both end as null, so callers cannot tell them
      // apart.
      return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
    }
    catch (HttpRequestException)
    {
      return null;
    }
  }

  async Task<Reply> Ask(string action, params (string key, string value)[] values)
  {
    var text = await Send(action, values);
    return text == null ? null : JsonUtility.FromJson<Reply>(text);
  }

  /// <summary>Raises the event with the enum's first value, or its second when the call fails.</summary>
  async void Call<T>(string action, Action<Reply> keep, Action<T> raise, params (string, string)[] values) where T : Enum
  {
    var r = await Ask(action, values);
    if (r != null) keep?.Invoke(r);
    raise((T)Enum.ToObject(typeof(T), r != null ? 0 : 1));
  }

  /// <summary>
  /// Assigning lastPhone inside the argument stores the number for CheckCodeTaied and
  /// ResendCodeTaied; success here only means the server accepted the request to send a code.
  /// </summary>
  public void RegisterPlayer(string phoneNo) => Call<RegisterResult>("register", null, e => OnRegisterChange?.Invoke(e), ("phone", lastPhone = phoneNo));

  public void RegisterPlayer(string user, string pass, string passAgain, string answer)
  {
    // Mismatched passwords fail at once without a request; otherwise, on success, the reply
    // replaces player, token included.
    if (pass != passAgain) OnRegisterChange?.Invoke(RegisterResult.registerFailed);
    else Call<RegisterResult>("login", r => player = r, e => OnRegisterChange?.Invoke(e), ("username", user), ("pass", pass), ("answer", answer));
  }

  /// <summary>
  /// Success replaces player with the reply, whose token then goes with later requests.
  /// </summary>
  public void CheckCodeTaied(string code) =>
    Call<CodeTaiedResult>("check", r => player = r, e => OnCodeTaiedChange?.Invoke(e), ("phone", lastPhone), ("code", code));

  public async void ResendCodeTaied()
  {
    var r = await Ask("resend", ("phone", lastPhone));
    if (r != null) delayNeeded = r.delay;
    // A delay of at least 60 counts as a fresh code; anything less means waiting. A reply with
    // delay 42 gives codeWait and sets delayNeeded to 42, while 75 gives codeSent. A failed call
    // leaves delayNeeded unchanged.
    OnResendCodeTaiedChange?.Invoke(r == null ? CodeTaiedResult.codeTaiedFailed : r.delay >= 60 ? CodeTaiedResult.codeSent : CodeTaiedResult.codeWait);
  }

  public string getSecurityQuestion() => securityQuestion;
  /// <summary>
  /// Each getter gives an empty string instead of null, as before sign-in or after LogOut.
  /// </summary>
  public string GetUserId() => player.id ?? "";
  public string GetNickName() => player.nickname ?? "";
  public string GetUserName() => player.username ?? "";
  public string GetCodeMoaref() => player.code ?? "";

  public void ChangeNickName(string nick) =>
    Call<ChangeNickNameResult>("nickname", r => player.nickname = nick, e => OnChangeNickName?.Invoke(e), ("nickname", nick));

  public void ChangeUsername(string user) =>
    Call<ChangeUsernameResult>("username", r => player.username = user, e => OnChangeUsernameChange?.Invoke(e), ("username", user));

  public void SetPhoneNo(string phoneNo) => Call<SetPhoneNoResult>("setphone", null, e => OnSetPhoneNoChange?.Invoke(e), ("phone", lastPhone = phoneNo));

  /// <summary>
  /// This uses the same check action as sign-in, but with no keep step, so player and its token
  /// stay as they were.
  /// </summary>
  public void SetPhoneNoCheckCodeTaied(string code) =>
    Call<CodeTaiedResult>("check", null, e => OnCodeTaiedSetPhoneNoChange?.Invoke(e), ("phone", lastPhone), ("code", code));

  public void LogOut() => Call<LogOutResult>("logout", r => player = new(), e => OnLogOutChange?.Invoke(e));
  public void SetCodeMoaref(string code) => Call<CodeMoarefResult>("setref", null, e => OnCodeMoarefChange?.Invoke(e), ("code", code));
  public void GetMoarefiCount() => Call<MoarefiCountResult>("refcount", r => moarefiCount = r.count, e => OnMoarefiCountChange?.Invoke(e));
  public void GetMoarefiCountAll() => Call<MoarefiCountResult>("refall", r => moarefiCountAll = r.count, e => OnMoarefiCountAllChange?.Invoke(e));
  public void GetMoarefiSetReward() => Call<MoarefiCountResult>("refreward", r => moarefiRewardCount = r.count, e => OnMoarefiSetRewardChange?.Invoke(e));
  public int GetMoreafiCountVal() => moarefiCount;
  public int GetMoreafiCountValAll() => moarefiCountAll;
  public int GetMoreafiSetRewardCount() => moarefiRewardCount;

  /// <summary>
  /// Values stay in this dictionary until SyncNow posts them; the sync type does not change that.
  /// </summary>
  public void SetData(string key, string value, SyncType syncType) => data[key] = value;
  public string GetData(string key) => data.TryGetValue(key, out var value) ? value : "";
  public void ClearData() => data.Clear();
  /// <summary>
  /// Every stored pair is posted, each key as its own form field, not only the ones that changed.
  /// </summary>
  public void SyncNow() => Call<SyncResults>("sync", null, e => OnSyncChange?.Invoke(e), data.Select(d => (d.Key, d.Value)).ToArray());
  /// <summary>
  /// Keys and values are paired by position, so keys ["score","level"] with values ["40","2"] give
  /// score=40 and level=2, replacing all local data.
  /// </summary>
  public void UpdateDataFromServer() => Call<SyncResults>("data", r => data = r.keys.Zip(r.values).ToDictionary(), e => OnSyncGetChange?.Invoke(e));

  public void GetLeaderBoard(TimePeriod period, string[] keys)
  {
    // Only the first key is used, kept for the page calls, and the board starts at page 0.
    leaderKey = keys[0];
    GetLeaderBoardExactPage(0);
  }

  /// <summary>
  /// Steps from leaderPage, the page the last successful reply reported, so if the server answered
  /// with a different page than asked, stepping continues from that one.
  /// </summary>
  public void GetLeaderBoardNextPage() => GetLeaderBoardExactPage(leaderPage + 1);
  public void GetLeaderBoardPrePage() => GetLeaderBoardExactPage(leaderPage - 1);

  public void GetLeaderBoardExactPage(int page) =>
    Call<LeaderResults>("leaderboard", r => (leaderPage, leaderText) = (r.page, r.text), e => OnLeaderChange?.Invoke(e), ("key", leaderKey), ("page", page.ToString()));

  public void GetMyLeaderBoard(TimePeriod period, string[] keys) =>
    Call<LeaderResults>("myrank", r => myleaderText = r.text, e => OnMyLeaderChange?.Invoke(e), ("key", keys[0]));

  public void GetDate() => Call<GetDateResults>("now", r => curDate = r.date, e => OnGetDateChange?.Invoke(e));
  public void GetTime() => Call<GetTimeResults>("now", r => curTime = r.time, e => OnGetTimeChange?.Invoke(e));

  public async void CheckMultiUser()
  {
    var r = await Ask("multi");
    OnMultiUserChange?.Invoke(r == null ? MultiUserResult.checkFailed : r.multi ? MultiUserResult.multiUser : MultiUserResult.singleUser);
  }

  public async void GetLeagues(string arg)
  {
    // Send is used instead of Ask so the raw JSON is kept too; on failure both it and MyLeagues
    // become null and the event reports donwFailed.
    LeaguesResultJsonString = await Send("leagues", ("arg", arg));
    MyLeagues = LeaguesResultJsonString == null ? null : JsonUtility.FromJson<Leagues>(LeaguesResultJsonString);
    OnGetLeagues?.Invoke(MyLeagues != null ? GetLeagueResult.donwSuccess : GetLeagueResult.donwFailed);
  }

  public bool CheckReadAccessPermition() => Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead);
  public bool CheckWriteAccessPermition() => Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite);
  public bool CheckCameraAccessPermition() => Permission.HasUserAuthorizedPermission(Permission.Camera);
  public bool CheckPhoneStatePermition() => Permission.HasUserAuthorizedPermission(PhoneState);
  public void RequestReadAccessPermition() => Permission.RequestUserPermission(Permission.ExternalStorageRead);
  public void RequestWriteAccessPermition() => Permission.RequestUserPermission(Permission.ExternalStorageWrite);
  public void RequestCameraAccessPermition() => Permission.RequestUserPermission(Permission.Camera);
  public void RequestPhoneStatePermition() => Permission.RequestUserPermission(PhoneState);
  public bool CheckFilePermission() => CheckReadAccessPermition() && CheckWriteAccessPermition();

  public void ShowAccessFilePermittion()
  {
    if (!CheckReadAccessPermition()) RequestReadAccessPermition();
    if (!CheckWriteAccessPermition()) RequestWriteAccessPermition();
  }

  /// <summary>
  /// The result comes back within the same call, from whether VideoAd.Show reports the ad watched
  /// to the end.
  /// </summary>
  public void ShowAdd() => OnVideoAdvShowEnd?.Invoke(VideoAd.Show() ? AdvsResults.advFinished : AdvsResults.advSkipped);
  public void AvatarChooseImage() => LoadAvatar(Phone.PickFromGallery());
  public void AvatarCaptureImage() => LoadAvatar(Phone.TakePicture());
  public Texture2D GetAvatarImage() => avatar;

  /// <summary>A path that is no readable PNG leaves the avatar as it was.</summary>
  void LoadAvatar(string path)
  {
    // A new texture is made each time, so a failed load cannot touch the current avatar.
    var picture = new Texture2D(2, 2);
    if (File.Exists(path) && picture.LoadImage(File.ReadAllBytes(path))) avatar = picture;
  }

  public void Crash() => throw new InvalidOperationException("Crash requested by the test screen");
}

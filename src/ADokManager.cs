using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;

/// <summary>
/// The SDK's manager. Every server call is an HTTP request to serverAddress, and its event fires when the
/// reply is read, with the failure value when the request fails or the server refuses it. The player, the
/// local game data and the avatar live here.
/// </summary>
public class ADokManager : MonoBehaviour
{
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

  [Header("Server")]
  public string serverAddress;
  public string securityQuestion = "نام اولین معلم شما چیست؟";

  public float delayNeeded;
  public string curDate, curTime, leaderText, myleaderText, LeaguesResultJsonString;
  public Leagues MyLeagues;

  const string PhoneState = "android.permission.READ_PHONE_STATE";
  static readonly HttpClient http = new HttpClient();
  Reply player = new();
  string lastPhone = "", leaderKey = "";
  int leaderPage;
  readonly Dictionary<string, int> counts = new();
  readonly Dictionary<string, string> data = new();
  Texture2D avatar;

  /// <summary>Posts the values and the player's token to the server; the reply's text, or null when it fails.</summary>
  async Task<string> Send(string action, params (string key, string value)[] values)
  {
    var form = values.Append(("token", player.token)).Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2));
    try
    {
      var response = await http.PostAsync(serverAddress + action, new FormUrlEncodedContent(form));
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

  /// <summary>Each result enum lists its success value first and its failure value second.</summary>
  static T Result<T>(object reply) where T : Enum => (T)Enum.ToObject(typeof(T), reply != null ? 0 : 1);

  public async void RegisterPlayer(string phoneNo)
  {
    lastPhone = phoneNo;
    var r = await Ask("register", ("phone", phoneNo));
    OnRegisterChange?.Invoke(Result<RegisterResult>(r));
  }

  public async void RegisterPlayer(string user, string pass, string passAgain, string answer)
  {
    var r = pass == passAgain ? await Ask("login", ("username", user), ("pass", pass), ("answer", answer)) : null;
    if (r != null) player = r;
    OnRegisterChange?.Invoke(Result<RegisterResult>(r));
  }

  public async void CheckCodeTaied(string code)
  {
    var r = await Ask("check", ("phone", lastPhone), ("code", code));
    if (r != null) player = r;
    OnCodeTaiedChange?.Invoke(Result<CodeTaiedResult>(r));
  }

  /// <summary>A new code goes to the last phone a code was sent to once 60 s have passed since it.</summary>
  public async void ResendCodeTaied()
  {
    var r = await Ask("resend", ("phone", lastPhone));
    if (r != null) delayNeeded = r.delay;
    OnResendCodeTaiedChange?.Invoke(r == null ? CodeTaiedResult.codeTaiedFailed : r.delay >= 60 ? CodeTaiedResult.codeSent : CodeTaiedResult.codeWait);
  }

  public string getSecurityQuestion() => securityQuestion;
  public string GetUserId() => player.id;
  public string GetNickName() => player.nickname;
  public string GetUserName() => player.username;

  public async void ChangeNickName(string nick)
  {
    var r = await Ask("nickname", ("nickname", nick));
    if (r != null) player.nickname = nick;
    OnChangeNickName?.Invoke(Result<ChangeNickNameResult>(r));
  }

  public async void ChangeUsername(string user)
  {
    var r = await Ask("username", ("username", user));
    if (r != null) player.username = user;
    OnChangeUsernameChange?.Invoke(Result<ChangeUsernameResult>(r));
  }

  public async void SetPhoneNo(string phoneNo)
  {
    lastPhone = phoneNo;
    var r = await Ask("setphone", ("phone", phoneNo));
    OnSetPhoneNoChange?.Invoke(Result<SetPhoneNoResult>(r));
  }

  public async void SetPhoneNoCheckCodeTaied(string code)
  {
    var r = await Ask("check", ("phone", lastPhone), ("code", code));
    OnCodeTaiedSetPhoneNoChange?.Invoke(Result<CodeTaiedResult>(r));
  }

  public async void LogOut()
  {
    var r = await Ask("logout");
    if (r != null) player = new();
    OnLogOutChange?.Invoke(Result<LogOutResult>(r));
  }

  public string GetCodeMoaref() => player.code;
  public int GetMoreafiCountVal() => counts.GetValueOrDefault("refcount");
  public int GetMoreafiCountValAll() => counts.GetValueOrDefault("refall");
  public int GetMoreafiSetRewardCount() => counts.GetValueOrDefault("refreward");

  public async void SetCodeMoaref(string code)
  {
    var r = await Ask("setref", ("code", code));
    OnCodeMoarefChange?.Invoke(Result<CodeMoarefResult>(r));
  }

  public async void GetMoarefiCount()
  {
    var result = await Count("refcount");
    OnMoarefiCountChange?.Invoke(result);
  }

  public async void GetMoarefiCountAll()
  {
    var result = await Count("refall");
    OnMoarefiCountAllChange?.Invoke(result);
  }

  public async void GetMoarefiSetReward()
  {
    var result = await Count("refreward");
    OnMoarefiSetRewardChange?.Invoke(result);
  }

  async Task<MoarefiCountResult> Count(string action)
  {
    var r = await Ask(action);
    if (r != null) counts[action] = r.count;
    return Result<MoarefiCountResult>(r);
  }

  public void SetData(string key, string value, SyncType syncType) => data[key] = value;
  public string GetData(string key) => data.TryGetValue(key, out var value) ? value : "";
  public void ClearData() => data.Clear();

  public async void SyncNow()
  {
    var r = await Ask("sync", data.Select(d => (d.Key, d.Value)).ToArray());
    OnSyncChange?.Invoke(Result<SyncResults>(r));
  }

  public async void UpdateDataFromServer()
  {
    var r = await Ask("data");
    if (r != null)
    {
      data.Clear();
      for (var i = 0; i < r.keys.Length; i++) data[r.keys[i]] = r.values[i];
    }
    OnSyncGetChange?.Invoke(Result<SyncResults>(r));
  }

  public void GetLeaderBoard(TimePeriod period, string[] keys)
  {
    leaderKey = keys[0];
    GetLeaderBoardExactPage(0);
  }

  public void GetLeaderBoardNextPage() => GetLeaderBoardExactPage(leaderPage + 1);
  public void GetLeaderBoardPrePage() => GetLeaderBoardExactPage(leaderPage - 1);

  /// <summary>Pages count from 0; the server answers the nearest page there is.</summary>
  public async void GetLeaderBoardExactPage(int page)
  {
    var r = await Ask("leaderboard", ("key", leaderKey), ("page", page.ToString()));
    if (r != null)
    {
      leaderPage = r.page;
      leaderText = r.text;
    }
    OnLeaderChange?.Invoke(Result<LeaderResults>(r));
  }

  public async void GetMyLeaderBoard(TimePeriod period, string[] keys)
  {
    var r = await Ask("myrank", ("key", keys[0]));
    if (r != null) myleaderText = r.text;
    OnMyLeaderChange?.Invoke(Result<LeaderResults>(r));
  }

  public async void GetDate()
  {
    var r = await Ask("now");
    if (r != null) curDate = r.date;
    OnGetDateChange?.Invoke(Result<GetDateResults>(r));
  }

  public async void GetTime()
  {
    var r = await Ask("now");
    if (r != null) curTime = r.time;
    OnGetTimeChange?.Invoke(Result<GetTimeResults>(r));
  }

  /// <summary>multiUser when the account has been signed in elsewhere since this phone signed in.</summary>
  public async void CheckMultiUser()
  {
    var r = await Ask("multi");
    OnMultiUserChange?.Invoke(r == null ? MultiUserResult.checkFailed : r.multi ? MultiUserResult.multiUser : MultiUserResult.singleUser);
  }

  public async void GetLeagues(string arg)
  {
    LeaguesResultJsonString = await Send("leagues", ("arg", arg));
    MyLeagues = LeaguesResultJsonString == null ? null : JsonUtility.FromJson<Leagues>(LeaguesResultJsonString);
    OnGetLeagues?.Invoke(Result<GetLeagueResult>(MyLeagues));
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

  public void ShowAdd() => OnVideoAdvShowEnd?.Invoke(VideoAd.Show() ? AdvsResults.advFinished : AdvsResults.advSkipped);
  public void AvatarChooseImage() => LoadAvatar(Phone.PickFromGallery());
  public void AvatarCaptureImage() => LoadAvatar(Phone.TakePicture());
  public Texture2D GetAvatarImage() => avatar;

  /// <summary>A path that is no readable PNG leaves the avatar as it was.</summary>
  void LoadAvatar(string path)
  {
    var picture = new Texture2D(2, 2);
    if (File.Exists(path) && picture.LoadImage(File.ReadAllBytes(path))) avatar = picture;
  }

  public void Crash() => throw new InvalidOperationException("Crash requested by the test screen");
}

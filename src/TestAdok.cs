/*
 * Main test screen for ADokManager: it switches between six panels, colors four permission buttons
 * by their current state, and starts data, leaderboard, date, time, multi-user, league, advert and
 * avatar requests. Start finds the manager in the scene and subscribes nine handlers, which print
 * replies into txtResult, or txtResult2 for the multi-user check. The league handler also rebuilds
 * a list of cloned buttons from adok.MyLeagues, keeping the clones in CreatedLeagues so the next
 * reply can remove them. Update quits the app when Escape is pressed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TestAdok : MonoBehaviour
{
  public ADokManager adok;
  public Text txtResult;
  public Text txtResult2;
  public InputField txtPageNo;

  public GameObject pnlReg;
  public GameObject pnlData;
  public GameObject pnlLead;
  public GameObject pnlAdv;
  public GameObject pnlLeagues;
  public GameObject pnlMain;
  public GameObject refLeabueBtn;
  /// <summary>
  /// Holds the clones made by Adok_OnGetLeagues; it is created in Start and emptied and refilled on
  /// every league reply.
  /// </summary>
  List<GameObject> CreatedLeagues;




  public GameObject ReadAccessBtn;
  public GameObject WriteAccessBtn;
  public GameObject CameraAccessBtn;
  public GameObject PhoneStateStateBtn;
  /// <summary>
  /// PermitionGranted and NoPermition are whole ColorBlock values assigned to a permission button's
  /// Button.colors, so all of its state colors switch together.
  /// </summary>
  [Space()]
  [Header("PermitionGranted")]
  public ColorBlock PermitionGranted;
  [Space()]
  [Header("NoPermition")]
  public ColorBlock NoPermition;


  // Use this for initialization
  void Start()
  {
    // Keeps the screen from dimming or locking while the test screen is open.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    CreatedLeagues = new List<GameObject>();
    // The scene lookup replaces whatever was set in the inspector; if no ADokManager exists, adok
    // is null and the subscriptions below throw.
    adok = FindObjectOfType<ADokManager>();

    adok.OnVideoAdvShowEnd += Adok_OnVideoAdvShowEnd;
    adok.OnSyncChange += Adok_OnSyncChange;
    adok.OnLeaderChange += Adok_OnLeaderChange;
    adok.OnSyncGetChange += Adok_OnSyncGetChange;
    adok.OnMyLeaderChange += Adok_OnMyLeaderChange;
    adok.OnGetDateChange += Adok_OnGetDateChange;
    adok.OnGetTimeChange += Adok_OnGetTimeChange;
    adok.OnMultiUserChange += Adok_OnMultiUserChange;
    adok.OnGetLeagues += Adok_OnGetLeagues;

  }
  /// <summary>
  /// Unity calls this both when the app gains focus and when it loses it. The flag is ignored, so
  /// permissions are rechecked either way, which also refreshes the buttons when the app regains
  /// focus.
  /// </summary>
  public void OnApplicationFocus(bool pause)
  {
    CheckAllPermition();
  }
  /// <summary>
  /// Each of the four permissions is checked on its own and its button gets NoPermition or
  /// PermitionGranted; nothing is requested here.
  /// </summary>
  public void CheckAllPermition()
  {
    if (!adok.CheckReadAccessPermition())
    {
      ReadAccessBtn.GetComponent<Button>().colors = NoPermition;
    }
    else
    {
      ReadAccessBtn.GetComponent<Button>().colors = PermitionGranted;
    }
    if (!adok.CheckWriteAccessPermition())
    {
      WriteAccessBtn.GetComponent<Button>().colors = NoPermition;

    }
    else
    {
      WriteAccessBtn.GetComponent<Button>().colors = PermitionGranted;
    }
    if (!adok.CheckCameraAccessPermition())
    {
      CameraAccessBtn.GetComponent<Button>().colors = NoPermition;

    }
    else
    {
      CameraAccessBtn.GetComponent<Button>().colors = PermitionGranted;
    }
    if (!adok.CheckPhoneStatePermition())
    {
      PhoneStateStateBtn.GetComponent<Button>().colors = NoPermition;
    }
    else
    {
      PhoneStateStateBtn.GetComponent<Button>().colors = PermitionGranted;
    }
  }

  /// <summary>
  /// Asks only when the permission is missing. The button is set to NoPermition and is not
  /// recolored after the request, so it turns to PermitionGranted only on a later check, such as
  /// CheckAllPermition from OnApplicationFocus or a second press.
  /// </summary>
  public void RequesReadAccessPermition()
  {
    if (!adok.CheckReadAccessPermition())
    {
      ReadAccessBtn.GetComponent<Button>().colors = NoPermition;
      adok.RequestReadAccessPermition();
    }
    else
    {
      ReadAccessBtn.GetComponent<Button>().colors = PermitionGranted;
    }
  }
  public void RequesWriteAccessPermition()
  {
    if (!adok.CheckWriteAccessPermition())
    {
      WriteAccessBtn.GetComponent<Button>().colors = NoPermition;
      adok.RequestWriteAccessPermition();
    }
    else
    {
      WriteAccessBtn.GetComponent<Button>().colors = PermitionGranted;

    }
  }
  public void RequesCameraAccessPermition()
  {
    if (!adok.CheckCameraAccessPermition())
    {
      CameraAccessBtn.GetComponent<Button>().colors = NoPermition;
      adok.RequestCameraAccessPermition();

    }
    else
    {
      CameraAccessBtn.GetComponent<Button>().colors = PermitionGranted;

    }
  }
  public void RequesPhoneStateAccessPermition()
  {
    if (!adok.CheckPhoneStatePermition())
    {
      PhoneStateStateBtn.GetComponent<Button>().colors = NoPermition;
      adok.RequestPhoneStatePermition();
    }
    else
    {
      PhoneStateStateBtn.GetComponent<Button>().colors = PermitionGranted;

    }
  }
  /// <summary>
  /// Each GoTo method activates exactly one of the six panels and deactivates the other five.
  /// </summary>
  public void GoToMain()
  {
    pnlReg.SetActive(false);
    pnlData.SetActive(false);
    pnlLead.SetActive(false);
    pnlAdv.SetActive(false);
    pnlLeagues.SetActive(false);
    pnlMain.SetActive(true);
  }

  public void GoToReg()
  {
    pnlReg.SetActive(true);
    pnlData.SetActive(false);
    pnlLead.SetActive(false);
    pnlAdv.SetActive(false);
    pnlLeagues.SetActive(false);
    pnlMain.SetActive(false);
  }
  public void GoToData()
  {
    pnlReg.SetActive(false);
    pnlData.SetActive(true);
    pnlLead.SetActive(false);
    pnlAdv.SetActive(false);
    pnlLeagues.SetActive(false);
    pnlMain.SetActive(false);
  }

  public void GoToLead()
  {

    pnlReg.SetActive(false);
    pnlData.SetActive(false);
    pnlLead.SetActive(true);
    pnlAdv.SetActive(false);
    pnlLeagues.SetActive(false);
    pnlMain.SetActive(false);
  }
  public void GoToAdv()
  {
    pnlReg.SetActive(false);
    pnlData.SetActive(false);
    pnlLead.SetActive(false);
    pnlAdv.SetActive(true);
    pnlLeagues.SetActive(false);
    pnlMain.SetActive(false);
  }
  public void GoToLeagues()
  {
    pnlReg.SetActive(false);
    pnlData.SetActive(false);
    pnlLead.SetActive(false);
    pnlAdv.SetActive(false);
    pnlLeagues.SetActive(true);
    pnlMain.SetActive(false);
  }

  public void CheckPermittion()
  {
    // The result is printed first, and the access screen is shown only when the check returns
    // false.
    bool permitResult = adok.CheckFilePermission();
    txtResult.text = "CheckFilePermission: " + permitResult.ToString();
    if (!permitResult)
    {
      adok.ShowAccessFilePermittion();
    }
  }

  private void Adok_OnGetLeagues(ADokManager.GetLeagueResult getLeagueResult)
  {
    txtResult.text = "getLeagueResultResult: " + getLeagueResult.ToString() + " " + adok.LeaguesResultJsonString;


    // Old clones are destroyed before the result is checked, so a failed or empty reply leaves no
    // league buttons. The null test skips entries already destroyed elsewhere, since Unity treats
    // destroyed objects as null.
    for (int i = 0; i < CreatedLeagues.Count; i++)
    {
      if (CreatedLeagues[i] != null)
      {
        Destroy(CreatedLeagues[i].gameObject);
      }
    }
    CreatedLeagues.Clear();
    // Buttons are built only when the result is donwSuccess, MyLeagues is not null and its result
    // field equals "ok".
    if (getLeagueResult == ADokManager.GetLeagueResult.donwSuccess)
    {
      if (adok.MyLeagues != null)
      {
        if (adok.MyLeagues.result == "ok")
        {
          // The active, commingSoon and ended loops build buttons the same way and run in that
          // order, so the clones are appended under the template's parent in that order.
          for (int i = 0; i < adok.MyLeagues.active.Length; i++)
          {
            // Each clone copies refLeabueBtn and is placed under the same parent; assigning
            // transform.parent keeps the clone's world position.
            GameObject l = Instantiate(refLeabueBtn);
            l.transform.parent = refLeabueBtn.transform.parent;
            EachLeaguePlace elp = l.GetComponent<EachLeaguePlace>();
            elp.txtData.text = "league Data: " + adok.MyLeagues.active[i].name + " ";
            elp.txtData.text += adok.MyLeagues.active[i].des + " \n";
            elp.leagueId = adok.MyLeagues.active[i].id;
            // int.Parse throws on a null or non-numeric myCount, ending the handler before the
            // remaining leagues are built.
            elp.myCount = int.Parse(adok.MyLeagues.active[i].myCount);
            // Only the first join entry is shown; an empty join array adds the not-joined message
            // instead.
            if (adok.MyLeagues.active[i].join.Length > 0)
            {
              elp.txtData.text += "Join Data: Date" + adok.MyLeagues.active[i].join[0].joinDate + " ";
              elp.txtData.text += "Time" + adok.MyLeagues.active[i].join[0].joinTime + " \n";
            }
            else
            {
              elp.txtData.text += "Player Not Joined To This League";
            }
            for (int j = 0; j < adok.MyLeagues.active[i].Rewards.Length; j++)
            {
              // Rewards are numbered from one: index 0 prints "Reward-1" and index 1 prints
              // "Reward-2".
              elp.txtData.text += "Reward-" + (j + 1) + "-> name: " + adok.MyLeagues.active[i].Rewards[j].name + " Des: " + adok.MyLeagues.active[i].Rewards[j].des + " \n";
            }
            // Clones are activated explicitly, so they show even if the template itself is kept
            // inactive.
            l.SetActive(true);
            CreatedLeagues.Add(l);
          }
          for (int i = 0; i < adok.MyLeagues.commingSoon.Length; i++)
          {
            GameObject l = Instantiate(refLeabueBtn);
            l.transform.parent = refLeabueBtn.transform.parent;
            EachLeaguePlace elp = l.GetComponent<EachLeaguePlace>();
            elp.txtData.text = "league Data: " + adok.MyLeagues.commingSoon[i].name + " ";
            elp.txtData.text += adok.MyLeagues.commingSoon[i].des + " \n";
            elp.leagueId = adok.MyLeagues.commingSoon[i].id;
            elp.myCount = int.Parse(adok.MyLeagues.commingSoon[i].myCount);
            if (adok.MyLeagues.commingSoon[i].join.Length > 0)
            {
              elp.txtData.text += "Join Data: Date" + adok.MyLeagues.commingSoon[i].join[0].joinDate + " ";
              elp.txtData.text += "Time" + adok.MyLeagues.commingSoon[i].join[0].joinTime + " \n";
            }
            else
            {
              elp.txtData.text += "Player Not Joined To This League";
            }
            for (int j = 0; j < adok.MyLeagues.commingSoon[i].Rewards.Length; j++)
            {
              elp.txtData.text += "Reward-" + (j + 1) + "-> name: " + adok.MyLeagues.commingSoon[i].Rewards[j].name + " Des: " + adok.MyLeagues.commingSoon[i].Rewards[j].des + " \n";
            }
            l.SetActive(true);
            CreatedLeagues.Add(l);
          }
          for (int i = 0; i < adok.MyLeagues.ended.Length; i++)
          {
            GameObject l = Instantiate(refLeabueBtn);
            l.transform.parent = refLeabueBtn.transform.parent;
            EachLeaguePlace elp = l.GetComponent<EachLeaguePlace>();
            elp.txtData.text = "league Data: " + adok.MyLeagues.ended[i].name + " ";
            elp.txtData.text += adok.MyLeagues.ended[i].des + " \n";
            elp.leagueId = adok.MyLeagues.ended[i].id;
            elp.myCount = int.Parse(adok.MyLeagues.ended[i].myCount);
            if (adok.MyLeagues.ended[i].join.Length > 0)
            {
              elp.txtData.text += "Join Data: Date" + adok.MyLeagues.ended[i].join[0].joinDate + " ";
              elp.txtData.text += "Time" + adok.MyLeagues.ended[i].join[0].joinTime + " \n";
            }
            else
            {
              elp.txtData.text += "Player Not Joined To This League";
            }
            for (int j = 0; j < adok.MyLeagues.ended[i].Rewards.Length; j++)
            {
              elp.txtData.text += "Reward-" + (j + 1) + "-> name: " + adok.MyLeagues.ended[i].Rewards[j].name + " Des: " + adok.MyLeagues.ended[i].Rewards[j].des + " \n";
            }
            l.SetActive(true);
            CreatedLeagues.Add(l);
          }
        }
      }
    }
  }

  private void Adok_OnMultiUserChange(ADokManager.MultiUserResult getMultiUserResult)
  {
    // Multi-user replies go to txtResult2, so they do not overwrite the other handlers' output in
    // txtResult.
    txtResult2.text = "getMultiUserResult: " + getMultiUserResult.ToString();
  }

  private void Adok_OnGetTimeChange(ADokManager.GetTimeResults getTimeResults)
  {
    // Shows the result enum plus adok.curTime as it reads at the moment the event fires.
    txtResult.text = "getTimeResults:" + getTimeResults.ToString() + " " + adok.curTime;
  }

  private void Adok_OnGetDateChange(ADokManager.GetDateResults getDateResults)
  {
    txtResult.text = "getDateResults:" + getDateResults.ToString() + " " + adok.curDate;
  }

  private void Adok_OnMyLeaderChange(ADokManager.LeaderResults leaderResult)
  {
    txtResult.text = "myLeaderResults:" + leaderResult.ToString() + " " + adok.myleaderText;
  }

  private void Adok_OnSyncGetChange(ADokManager.SyncResults syncGetResult)
  {
    txtResult.text = "syncGetResult:" + syncGetResult.ToString();
  }

  private void Adok_OnLeaderChange(ADokManager.LeaderResults leaderResult)
  {
    txtResult.text = "LeaderResults:" + leaderResult.ToString() + " " + adok.leaderText;
  }

  private void Adok_OnVideoAdvShowEnd(ADokManager.AdvsResults result)
  {
    txtResult.text = "AdvsResults:" + result.ToString();
  }

  private void Adok_OnSyncChange(ADokManager.SyncResults result)
  {
    txtResult.text = "SyncResults:" + result.ToString();
  }

  // Update is called once per frame
  void Update()
  {
    // On Android the back button is reported as KeyCode.Escape, so it also quits the app.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      Application.Quit();
    }
  }



  public void SetDataNoSync()
  {
    // Writes "12" under the "score" key with holdSync; SetDataSync follows this with SyncNow.
    adok.SetData("score", "12", ADokManager.SyncType.holdSync);
  }
  public void SetDataSync()
  {
    SetDataNoSync();
    SyncNow();
  }

  public void SyncNow()
  {
    adok.SyncNow();
  }

  public void GetLastData()
  {
    adok.UpdateDataFromServer();
  }
  public void GetData()
  {
    // Reads two keys, but only "score" is written anywhere in this class.
    txtResult.text = "score:" + adok.GetData("score");
    txtResult.text += " gems:" + adok.GetData("gem");
  }

  public void GetDataLeaderboard()
  {
    // GetDataMyLeaderboard uses the same daily period and the same single "score" key.
    adok.GetLeaderBoard(ADokManager.TimePeriod.Daily, new string[] { "score" });
  }

  public void GetDataLeaderboardNext()
  {
    adok.GetLeaderBoardNextPage();
  }

  public void GetDataLeaderboardPre()
  {
    adok.GetLeaderBoardPrePage();
  }

  public void GetDataLeaderboardExact()
  {
    // An empty box sends nothing. Any other text that TryParse rejects, such as "abc", leaves
    // pageNo at 0, and page 0 is still requested.
    if (txtPageNo.text != "")
    {
      int pageNo = 0;
      int.TryParse(txtPageNo.text, out pageNo);
      adok.GetLeaderBoardExactPage(pageNo);
    }
  }

  public void GetDataMyLeaderboard()
  {
    adok.GetMyLeaderBoard(ADokManager.TimePeriod.Daily, new string[] { "score" });
  }

  public void ClearCatch()
  {
    adok.ClearData();
  }

  public void getUserInfo()
  {
    txtResult.text = "playerId: " + adok.GetUserId()
      + " nickName:" + adok.GetNickName()
      + " userName:" + adok.GetUserName();
  }

  public void ShowAdv()
  {
    adok.ShowAdd();
  }

  public void GetDate()
  {
    adok.GetDate();
  }

  public void GetTime()
  {
    adok.GetTime();
  }

  public void CheckMultiUser()
  {
    adok.CheckMultiUser();
  }

  public void GetLeague()
  {
    adok.GetLeagues("3");
  }

  //*****************Avatar Image****************//
  public Image AvatarImg;

  public void AvatarChooseImage()
  {
    adok.AvatarChooseImage();
  }

  public void AvatarCaptureImage()
  {
    adok.AvatarCaptureImage();
  }

  public void ShowAvatarImg()
  {
    Texture2D texture = adok.GetAvatarImage();
    // A null texture leaves the current sprite unchanged; otherwise the sprite covers the whole
    // texture with its pivot at the centre.
    if (texture != null)
    {
      AvatarImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
  }

  public void Crash()
  {
    adok.Crash();
  }
}

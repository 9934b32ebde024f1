/*
 * Connects buttons and an input field to an ADokManager and prints each reply into txtResult.
 * Start subscribes five handlers to adok events, the public methods start requests, and each
 * handler writes the result enum together with values it reads back from adok. All handlers
 * overwrite the same text, so only the latest reply stays visible. adok must be set in the
 * inspector before Start, which dereferences it.
 */
using UnityEngine;
using UnityEngine.UI;


public class RegFuncs : MonoBehaviour
{
  public ADokManager adok;
  public InputField inpCodeMoaref;
  public Text txtResult;
  // Use this for initialization
  void Start()
  {
    // Subscribing in Start means replies are shown only for requests made after this component has
    // started.
    adok.OnCodeMoarefChange += Adok_OnCodeMoarefChange;
    adok.OnMoarefiCountChange += Adok_OnMoarefiCountChange;
    adok.OnMoarefiCountAllChange += Adok_OnMoarefiCountAllChange;
    adok.OnMoarefiSetRewardChange += Adok_OnMoarefiSetRewardChange;
    adok.OnLogOutChange += Adok_OnLogOutChange;
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void SetCodeMoaref()
  {
    adok.SetCodeMoaref(inpCodeMoaref.text);
  }
  public void GetMoarefiCount()
  {
    adok.GetMoarefiCount();
  }

  public void GetMoarefiCountAll()
  {
    adok.GetMoarefiCountAll();
  }

  public void SetMoarefiReward()
  {
    adok.GetMoarefiSetReward();
  }

  /// <summary>
  /// Unlike the other actions, this reads a value straight from adok and shows it at once, with no
  /// event involved.
  /// </summary>
  public void GetCodeMoaref()
  {
    txtResult.text = "CodeMoaref: " + adok.GetCodeMoaref();
  }

  public void LogOut()
  {
    adok.LogOut();
  }

  private void Adok_OnLogOutChange(ADokManager.LogOutResult LogOutResult)
  {
    txtResult.text = "LogOutResult: " + LogOutResult.ToString() + " --- playerId: " + adok.GetUserId() + " nickName:" + adok.GetNickName() + " userName:" + adok.GetUserName();
  }

  private void Adok_OnCodeMoarefChange(ADokManager.CodeMoarefResult result)
  {
    txtResult.text = "CodeMoarefResult: " + result.ToString();
  }

  public void getUserInfoRegister()
  {
    txtResult.text = "playerId: " + adok.GetUserId()
      + " nickName:" + adok.GetNickName()
      + " userName:" + adok.GetUserName();
  }

  private void Adok_OnMoarefiCountChange(ADokManager.MoarefiCountResult result)
  {
    txtResult.text = "MoarefiCountResult: " + result.ToString() + " count:" + adok.GetMoreafiCountVal();
  }

  private void Adok_OnMoarefiCountAllChange(ADokManager.MoarefiCountResult result)
  {
    txtResult.text = "MoarefiCountAllResult: " + result.ToString() + " count:" + adok.GetMoreafiCountValAll();
  }

  private void Adok_OnMoarefiSetRewardChange(ADokManager.MoarefiCountResult result)
  {
    txtResult.text = "MoarefiSetRewardResult: " + result.ToString() + " count:" + adok.GetMoreafiSetRewardCount();
  }

}

/*
 * Profile screen that sends nickname, username and phone-number changes to ADokManager and prints
 * each reply in txtResult. Setting a phone number takes two steps: SetPhoneNoChange sends the
 * number, then setCodeTaied sends the entered code, and resendCodeTaied can be used in between.
 * Start subscribes five handlers, and every handler overwrites the same text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetInfo : MonoBehaviour
{
  public ADokManager adok;
  public Text txtResult;
  public InputField inpPhoneno;
  public InputField inpcodeTaied;
  public InputField inpUserName;
  public InputField inpNickName;
  // Use this for initialization
  void Start()
  {
    adok.OnChangeNickName += Adok_OnChangeNickName;
    adok.OnChangeUsernameChange += Adok_OnChangeUsernameChange;
    adok.OnSetPhoneNoChange += Adok_OnSetPhoneNoChange;
    adok.OnCodeTaiedSetPhoneNoChange += Adok_OnCodeTaiedSetPhoneNoChange;
    // Register also subscribes a handler to this event; if both components point at the same
    // manager, both handlers run for each reply.
    adok.OnResendCodeTaiedChange += Adok_OnResendCodeTaiedChange;
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void ChangeNickName()
  {
    adok.ChangeNickName(inpNickName.text);
  }
  private void Adok_OnChangeNickName(ADokManager.ChangeNickNameResult changeNickNameResult)
  {
    txtResult.text = "changeNickNameResult: " + changeNickNameResult.ToString();
  }

  public void ChangeUsername()
  {
    adok.ChangeUsername(inpUserName.text);
  }

  private void Adok_OnChangeUsernameChange(ADokManager.ChangeUsernameResult result)
  {
    txtResult.text = "ChangeUsernameResult: " + result.ToString();
  }

  public void SetPhoneNoChange()
  {
    adok.SetPhoneNo(inpPhoneno.text);
  }
  public void setCodeTaied()
  {
    adok.SetPhoneNoCheckCodeTaied(inpcodeTaied.text);
  }
  public void resendCodeTaied()
  {
    adok.ResendCodeTaied();
  }
  private void Adok_OnResendCodeTaiedChange(ADokManager.CodeTaiedResult CodeTaiedResult)
  {
    // Same clamped countdown as in Register: a delayNeeded of 20 shows 40, and anything above 60
    // shows 0.
    int mustWaitTime = (int)(60 - adok.delayNeeded);
    if (mustWaitTime < 0)
    {
      mustWaitTime = 0;
    }
    txtResult.text = "CodeTaiedResult:" + CodeTaiedResult.ToString() + " --- mustWaitTime:" + mustWaitTime;
  }

  private void Adok_OnCodeTaiedSetPhoneNoChange(ADokManager.CodeTaiedResult CodeTaiedResult)
  {
    txtResult.text = "CodeTaiedResult: " + CodeTaiedResult.ToString();
  }

  private void Adok_OnSetPhoneNoChange(ADokManager.SetPhoneNoResult result)
  {
    txtResult.text = "SetPhoneNoResult: " + result.ToString();
  }
}

/*
 * Registration screen that sends phone-number or username/password sign-up and code checks to
 * ADokManager and shows each result in txtResult. Start subscribes three handlers; the public
 * methods only start requests, and the handlers display the outcome.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Register : MonoBehaviour
{
  public ADokManager adok;
  public InputField txtUserName;
  public InputField txtPhoneNo;
  public InputField txtPass;
  public InputField txtAnswer;
  public InputField txtCodeTaied;
  public Text txtResult;
  public Text txtSecurityQuestion;
  // Use this for initialization
  void Start()
  {
    adok.OnRegisterChange += Adok_OnRegisterChange;
    adok.OnResendCodeTaiedChange += Adok_OnResendCodeTaiedChange;
    adok.OnCodeTaiedChange += Adok_OnCodeTaiedChange;
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void RegisterPlayer()
  {
    adok.RegisterPlayer(txtPhoneNo.text);
  }

  public void RegisterPlayerWithuserPass()
  {
    adok.RegisterPlayer(txtUserName.text, txtPass.text, txtPass.text, txtAnswer.text);
  }

  public void ResendCodeTaied()
  {
    adok.ResendCodeTaied();
  }

  public void CheckCodeTaied()
  {
    // Trim drops leading and trailing whitespace, so a code typed as " 1234 " is sent as "1234".
    adok.CheckCodeTaied(txtCodeTaied.text.Trim());
  }

  public void GetSecurityQuestion()
  {
    txtSecurityQuestion.text = FarsiSaz.MakeMePersian(adok.getSecurityQuestion());
  }
  private void Adok_OnRegisterChange(ADokManager.RegisterResult registerResult)
  {
    txtResult.text = "RegisterResult:" + registerResult.ToString();
  }
  private void Adok_OnResendCodeTaiedChange(ADokManager.CodeTaiedResult CodeTaiedResult)
  {
    // Remaining wait in seconds, clamped at zero: a delayNeeded of 45 shows 15, while 75 gives -15
    // and shows 0.
    int mustWaitTime = (int)(60 - adok.delayNeeded);
    if (mustWaitTime < 0)
    {
      mustWaitTime = 0;
    }
    txtResult.text = "CodeTaiedResult:" + CodeTaiedResult.ToString() + " --- mustWaitTime:" + mustWaitTime;
  }

  private void Adok_OnCodeTaiedChange(ADokManager.CodeTaiedResult CodeTaiedResult)
  {
    txtResult.text = "CodeTaiedResult:" + CodeTaiedResult.ToString();
  }
}

/*
 * Password entry dialog: Setup caps input at the maximum length and keeps OK disabled until the
 * minimum is reached; OK passes the text to the callback, and both buttons destroy the dialog.
 */
using System;
using UnityEngine;

public class UIPasswordInputDialog : UIDialogBase
{
  private const string RES_PATH = "PageMenu/UIPasswordInputDialog";

  [SerializeField]
  private UIButton okButton;

  [SerializeField]
  private UIButton cancelButton;

  [SerializeField]
  private UIInput passwordInput;

  private Action<string> handler;

  private void Awake()
  {
    okButton.onClick.Add(new EventDelegate(OnOkButtonClick));
    cancelButton.onClick.Add(new EventDelegate(OnCancelButtonClick));
  }

  public static UIPasswordInputDialog Create(ResMng res)
  {
    return res.CreateDialog(Resources.Load(RES_PATH)).GetComponent<UIPasswordInputDialog>();
  }

  public void Setup(int passwordMinLength, int passwordMaxLength, Action<string> callback)
  {
    passwordInput.characterLimit = passwordMaxLength;
    okButton.isEnabled = false;
    passwordInput.onChange.Add(new EventDelegate(() =>
    {
      // Rechecked on each change, e.g. with a minimum of 4, three characters leave OK disabled and
      // four enable it.
      okButton.isEnabled = (passwordMinLength <= passwordInput.value.Length);
    }));
    handler = callback;
  }

  private void OnOkButtonClick()
  {
    // The callback runs before the dialog is destroyed.
    handler(passwordInput.value);
    Destroy(gameObject);
  }

  private void OnCancelButtonClick()
  {
    Destroy(gameObject);
  }

  protected override void OnAndroidBackClick()
  {
    OnCancelButtonClick();
  }
}

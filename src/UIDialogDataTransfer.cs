/*
 * A dialog that reads a code and a password for data transfer. Create instantiates the prefab;
 * Setup must then supply the password length limit and both callbacks, because the buttons call
 * them without null checks. OK passes both input values to the transfer callback and then destroys
 * the dialog. Cancel and the back key destroy it and call onClose.
 */
using System;
using UnityEngine;

public class UIDialogDataTransfer : UIDialogBase
{
	private const string RES_PATH = "PageCommon/UIDialogDataTransfer";

	public static UIDialogDataTransfer Create(ResMng res)
	{
		var orig = Resources.Load(RES_PATH);
		var dialog = res.CreateDialog(orig).GetComponent<UIDialogDataTransfer>();

		return dialog;
	}

	private Action<string, string> transferHandler;
	private Action onClose;

	[SerializeField]
	private UIInput codeInput;

	[SerializeField]
	private UIInput passwordInput;

	[SerializeField]
	private UIButton cancelButton;

	[SerializeField]
	private UIButton okButton;

	private void Awake()
	{
		cancelButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnCloseButtonClick)));
		okButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnTransferButtonClick)));
	}

	public void Setup(int passwordMaxLength, Action<string, string> transferCallback, Action onClose)
	{
		this.passwordInput.characterLimit = passwordMaxLength;
		this.transferHandler = transferCallback;
		this.onClose = onClose;
	}

	private void OnCloseButtonClick()
	{
		// Destroy is deferred to the end of the frame, so onClose still runs after it.
		Destroy(gameObject);
		onClose();
	}

	private void OnTransferButtonClick()
	{
		transferHandler(codeInput.value, passwordInput.value);
		Destroy(gameObject);
	}

	protected override void OnAndroidBackClick()
	{
		OnCloseButtonClick();
	}
}

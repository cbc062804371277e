/*
 * Asks for a guardian's consent, passes true for OK or false for No to the callback, then destroys
 * itself. The Android back key does nothing, so one of the two buttons must be pressed.
 */
using System;
using UnityEngine;

public class UIDialogParentConsent : UIDialogBase
{
	private const string RES_UI_PATH = "PageShop/UIDialogParentConsent";
	private const string BASE_LABEL_COLOR = "[965619]";

	private Action<bool> handler;

	[SerializeField]
	UILabel textLabel;
    [SerializeField]
	UIButton noButton;
    [SerializeField]
	UIButton okButton;
	
	private bool isShowFrontDialog = false;

	public static void Show (ResMng res, Action<bool> callback)
	{
		UIDialogParentConsent dialog = Create (res);
		dialog.Setup (callback);
	}

	public static UIDialogParentConsent Create (ResMng res)
	{
		var prefab = Resources.Load (RES_UI_PATH);
		return res.CreateDialog (prefab).GetComponent<UIDialogParentConsent> ();
	}

	void Awake ()
	{
		noButton.onClick.Add (new EventDelegate (OnNoClick));
		okButton.onClick.Add (new EventDelegate (OnOKClick));
	}

	public void Setup (Action<bool> callback)
	{
		this.handler = callback;

		// The white base lets the inline colour code in the text set the visible colour, and the
		// trailing [-] ends that colour.
		textLabel.color = Color.white;
		textLabel.text = BASE_LABEL_COLOR + Localization.Get ("DIC_PARENT_CONSENT_DIALOG_MESSAGE") + "[-]";
	}

	void OnNoClick ()
	{
		handler (false);
		UnityEngine.Object.Destroy (gameObject);
	}

	void OnOKClick ()
	{
		handler (true);
		UnityEngine.Object.Destroy (gameObject);
	}

	protected override void OnAndroidBackClick ()
	{
	}
}

/*
 * Modal news detail dialog kept as a single instance in a static field. Create destroys any
 * existing one before building a new one, Awake locks finger gestures, and Delete destroys the
 * dialog and unlocks them. Set fills the title, text and optional image and stores the two button
 * callbacks, which run before the dialog deletes itself.
 */
using UnityEngine;
using System;

public class UIDialogNewsDetail : UIDialogBase {
	private const string RES_UI_PATH = "PageCommon/UIDialogNewsDetail"; 
	private static GameObject instance;

	[SerializeField] private UILabel titleLabel;

	[SerializeField] private UITexture texture;
	[SerializeField] private UILabel noImageTextLabel;
	[SerializeField] private UILabel hasImageTextLabel;
	
	[SerializeField] private UITable imageAndTextTable;

	[SerializeField] private UIButton closeButton;
	[SerializeField] private UIButton transitionButton;
	[SerializeField] private UILabel transitionButtonLabel;

	private Action onClickClose;
	private Action onClickTransition;

	public static UIDialogNewsDetail Create( ResMng res ) {
		// Ensures only one detail dialog exists at a time.
		if( instance ) {
			Destroy( instance );
		}

		var source = Resources.Load( RES_UI_PATH );
		var component = res.CreateDialog( source ).GetComponent<UIDialogNewsDetail>();

		instance = component.gameObject;
		return component;
	}

	public static void Delete() {
		if( instance ) {
			Destroy( instance );
			instance = null;
		}

		//ロックだけ解除する
		MainCtrl.UnLockFingerGestures();
	}

	void Awake() {
		MainCtrl.LockFingerGestures();

		closeButton.onClick.Add( new EventDelegate( OnCloseClick ) );
		transitionButton.onClick.Add( new EventDelegate( OnGoClick ) );
	}

	public void Set( string title, Texture image, string text, string transitionButtonText, Action onClickClose = null, Action onClickTransition = null ) {
		// With no transition text, the action button is hidden and the close button is centered at
		// x = 0.
		if( string.IsNullOrEmpty( transitionButtonText ) ) {
			transitionButton.gameObject.SetActive( false );
			Vector3 pos = closeButton.gameObject.transform.localPosition;
			pos.x = 0F;
			closeButton.gameObject.transform.localPosition = pos;
		}
		this.transitionButtonLabel.text = transitionButtonText;

		// The two text labels belong to separate layouts. With an image, the table is repositioned
		// after the texture is sized.
		if( image == null ) {
			this.noImageTextLabel.text = text;
		} else {
			this.hasImageTextLabel.text = text;
			this.texture.mainTexture = image;
			this.texture.MakePixelPerfect();
			imageAndTextTable.Reposition();
		}

		this.titleLabel.text = title;

		this.onClickClose = onClickClose;
		this.onClickTransition = onClickTransition;
	}

	private void OnGoClick() {
		if( this.onClickTransition != null ) {
			this.onClickTransition();
		}
		Delete();
	}

	private void OnCloseClick() {
		if( this.onClickClose != null ) {
			this.onClickClose();
		}
		Delete();
	}

	/// <summary>
	/// The hardware back button behaves like Close.
	/// </summary>
	protected override void OnAndroidBackClick() {
		OnCloseClick();
	}
}

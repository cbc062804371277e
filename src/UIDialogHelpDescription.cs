/*
 * Shows one help entry in a dialog loaded from a Resources prefab. Create instantiates the dialog
 * through ResMng and returns its component. Set then fills the title and description from a Helps
 * record. Awake wires the close button, and the close button or the Android back key destroys the
 * dialog's GameObject.
 */
using UnityEngine;

/// <summary>
/// ヘルプ説明ダイアログ.
/// </summary>
public class UIDialogHelpDescription : UIDialogBase {
	private const string RES_UI_PATH = "PageCommon/UIDialogHelpDescription";
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UITexture imageTexture;
	[SerializeField] private UISprite moviePanel;
	[SerializeField] private UIButton closeButton;

	/// <summary>表示タイプ.</summary>
	private enum DisplayType {
		/// <summary>テキスト</summary>
		Text,
		/// <summary>画像</summary>
		Image,
		/// <summary>動画</summary>
		Movie
	}

	/// <summary>
	/// 生成.
	/// </summary>
	public static UIDialogHelpDescription Create(ResMng res)
	{
		Object prefab = Resources.Load(RES_UI_PATH);
		// GetComponent finds this component on the created object; it returns null if the prefab
		// root does not carry UIDialogHelpDescription.
		return res.CreateDialog(prefab, false).GetComponent<UIDialogHelpDescription>();
	}

	/// <summary>
	/// 起動処理.
	/// </summary>
	private void Awake()
	{
		closeButton.onClick.Add(new EventDelegate(OnCloseClick));
	}

	/// <summary>
	/// ヘルプを設定.
	/// </summary>
	public void Set(Helps help, System.Action callback)
	{
		titleLabel.text = help.Title();

		// The integer from DisplayType() is cast straight to the enum, so 0, 1 and 2 map to Text,
		// Image and Movie. Any other value matches no case, which leaves the description text and
		// the active states as the prefab had them.
		switch ((DisplayType)help.DisplayType())
		{
			case DisplayType.Text:
				SetActive(true, false, false);
				descriptionLabel.text = help.Description();
				break;
			case DisplayType.Image:
				SetActive(true, false, false);
				descriptionLabel.text = "今のところ画像はない";
				break;
			case DisplayType.Movie:
				SetActive(true, false, false);
				descriptionLabel.text = "今のところ動画はない";
				break;
		}
	}

	/// <summary>
	/// 閉じるボタンを押した時.
	/// </summary>
	private void OnCloseClick()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// 表示タイプを設定.
	/// </summary>
	private void SetActive(bool isText, bool isImage, bool isMovie)
	{
		// Each content area's GameObject is toggled on its own, so exactly the areas whose flags
		// are true are visible afterwards.
		descriptionLabel.gameObject.SetActive(isText);
		imageTexture.gameObject.SetActive(isImage);
		moviePanel.gameObject.SetActive(isMovie);
	}

	protected override void OnAndroidBackClick()
	{
		OnCloseClick();
	}
}

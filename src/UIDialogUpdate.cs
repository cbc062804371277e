/*
 * A hard-update notice that lays out a multi-line message as one table row per line. Awake gives
 * every child UIButton the same handler and creates a hidden set of template objects. SetMessage
 * then clones a table and a label from those templates for each line. Setup stores the callback
 * that any button triggers, and nothing here destroys the dialog.
 */
using UnityEngine;

// ハードアップデートのダイアログ
public class UIDialogUpdate : MonoBehaviour {
	private const string RES_PATH_BASE_OBJECTS = "PageCommon/UIDialogBaseObjects";
	private const string BASE_LABEL_COLOR = "[965619]";
	
	[SerializeField] UILabel titleLabel;
	[SerializeField] UITable messageRootTable;
	[SerializeField] UIButton[] buttons;

	/// <summary>
	/// ボタン押下後ハンドラ
	/// </summary>
	System.Action handler;

	/// <summary>
	/// ベースオブジェクト
	/// </summary>
	private UIDialogBaseObjects baseObjects;

	/// <summary>
	/// 生成後処理
	/// </summary>
	void Awake(){
		// This overwrites the serialized array with the child buttons found at wake time; inactive
		// children are skipped by default, and buttons added later get no handler.
		buttons = this.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons){
			// The lambda reads handler at click time, so these buttons call whatever callback
			// Setup stores later.
			button.onClick.Add(new EventDelegate(() => { if(handler != null){ handler(); } }));
		}

		var baseObjectsPrefab = Resources.Load(RES_PATH_BASE_OBJECTS);
		baseObjects = U.Instantiate(baseObjectsPrefab, this.transform).GetComponent<UIDialogBaseObjects>();
		// The template set is kept inactive so the templates themselves never appear in the
		// dialog.
		baseObjects.gameObject.SetActive(false);		
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Setup(string title, string message, System.Action callback = null){
		titleLabel.text = title;
		SetMessage(message);
		handler = callback;
	}

	/// <summary>
	/// ユーザに対し出すメッセージを設定する
	/// </summary>
	/// <param name="message">Message.</param>
	private void SetMessage(string message){
		// The split is only on \n and keeps empty entries, so "A\n\nB" gives three rows with an
		// empty middle row.
		var parsedMessages = message.Split(new []{"\n"}, System.StringSplitOptions.None);
		foreach(var parsedMessage in parsedMessages){
			UITable parentTable = U.Instantiate(baseObjects.MessageParentTableBase.gameObject, messageRootTable.transform).GetComponent<UITable>();
			string parsedMsg = parsedMessage;

			UILabel label = U.Instantiate(baseObjects.MessageLabelBase.gameObject, parentTable.transform).GetComponent<UILabel>();
			label.text = parsedMsg;
			label.color = Color.white;
			// The text is wrapped in BASE_LABEL_COLOR and the NGUI closing tag [-]; the white
			// label color leaves the tag color unaltered.
			label.text = BASE_LABEL_COLOR + label.text + "[-]";
			label.Trim(label.width, label.height);
			
			parentTable.repositionNow = true;
			// Each row's reposition triggers the root table's Reposition, so the rows restack once
			// each row's own size is settled.
			parentTable.onReposition = () => {
				messageRootTable.Reposition();
			};
		}
	}
}

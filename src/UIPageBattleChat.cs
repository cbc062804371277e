/*
 * Builds a battle chat history by cloning one of two hidden template cells, one for my messages
 * and one for other players', under a table that lays itself out again after each addition and
 * resets its scroll view. Init must run first: it hides the templates and wires the send button,
 * the input's submit, the stamp picker and the two toggle buttons. Outgoing text goes through
 * Submit to OnChatSubmit, and a stamp picked on the keyboard goes to OnStampSubmit. Incoming chat
 * and stamps arrive through Chat and Stamp, which only display them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle chat: the chat and stamp history, the text input and the emoticon keyboard. Sent text and
/// chosen stamps go to OnChatSubmit and OnStampSubmit.
/// </summary>
public class UIPageBattleChat : MonoBehaviour
{
	/// <summary>
	/// Loads the asset bundles of the keyboard's stamp categories.
	/// </summary>
	public interface IAssetBundleLoader
	{
		void LoadEmoKeybordAssetBundle(IEnumerable<StampCategories> stampCategories, Action<StampCategories, AssetBundle> loadedCallback);
	}

	[SerializeField] private UIEmoKeybord emoKeybord;
	[SerializeField] private GameObject emoWindow;
	[SerializeField] private GameObject historyWindow;
	[SerializeField] private UITable historyTable;
	[SerializeField] private UIScrollView historyScroll;
	[SerializeField] private UIChatCell myCellBase;
	[SerializeField] private UIChatCell otherCellBase;
	[SerializeField] private UIInput chatInput;
	[SerializeField] private UIButton sendButton;
	[SerializeField] private UIButton stampKeybordOpenButton;
	[SerializeField] private UIButton historyButton;

	public Action<string> OnChatSubmit { get; set; }
	public Action<ulong> OnStampSubmit { get; set; }

	public bool isStampKeybordOpenButtonEnabled
	{
		// This only shows or hides the button; an emoticon window that is already open stays open.
		set { stampKeybordOpenButton.gameObject.SetActive(value); }
	}

	public void Init()
	{
		// The templates stay in the table, inactive, so only their clones show; AddCell activates
		// each clone.
		myCellBase.gameObject.SetActive(false);
		otherCellBase.gameObject.SetActive(false);
		emoKeybord.Init(stampId =>
		{
			// The keyboard window closes before the handler runs; with no OnStampSubmit set, the
			// picked stamp is dropped.
			ShowEmoWindow(false);
			if (OnStampSubmit != null)
			{
				OnStampSubmit(stampId);
			}
		});
		// The button and the input's submit both call the same Submit, so either one empties the
		// input.
		sendButton.onClick.Add(new EventDelegate(Submit));
		chatInput.onSubmit.Add(new EventDelegate(Submit));
		// Each toggle flips the window's current state, so a window that code has shown or hidden
		// is toggled from that state.
		stampKeybordOpenButton.onClick.Add(new EventDelegate(() => ShowEmoWindow(!emoWindow.activeSelf)));
		historyButton.onClick.Add(new EventDelegate(() => ShowHistory(!historyWindow.activeSelf)));
	}

	public void SetupStampCategories(IEnumerable<StampCategories> stampCategories, IAssetBundleLoader loader)
	{
		emoKeybord.SetupStampCategories(stampCategories, loader);
	}

	public void ShowEmoWindow(bool show)
	{
		emoWindow.SetActive(show);
	}

	public void ShowHistory(bool show)
	{
		historyWindow.SetActive(show);
	}

	public void Chat(bool isMine, string name, string text, ulong characterId, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler, Color textColor)
	{
		AddCell(isMine).Setup(name, text, characterId, charaThumbnailLoadHandler, textColor);
	}

	/// <summary>
	/// A stamp is a history entry with no text and the stamp's picture.
	/// </summary>
	public void Stamp(bool isMine, string name, Texture2D texture, ulong characterId, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
	{
		var cell = AddCell(isMine);
		// The cell gets empty text, and the stamp picture is added as a child texture at its own
		// pixel size.
		cell.Setup(name, string.Empty, characterId, charaThumbnailLoadHandler);
		var stamp = NGUITools.AddChild<UITexture>(cell.gameObject);
		stamp.mainTexture = texture;
		stamp.MakePixelPerfect();
	}

	private UIChatCell AddCell(bool isMine)
	{
		var cell = U.Instantiate((isMine ? myCellBase : otherCellBase).gameObject, historyTable.transform).GetComponent<UIChatCell>();
		cell.gameObject.SetActive(true);
		// onReposition is replaced, not added to, on each call; repositionNow has the table lay
		// out again and then reset the scroll.
		historyTable.onReposition = () => historyScroll.ResetPosition();
		historyTable.repositionNow = true;
		return cell;
	}

	private void Submit()
	{
		var text = chatInput.value;
		// The input is emptied even with no handler set, and empty text is still passed on.
		chatInput.value = string.Empty;
		if (OnChatSubmit != null)
		{
			OnChatSubmit(text);
		}
	}
}

/*
 * Runs a chat dialog whose message history is a ring of at most 100 cells, destroying the oldest
 * when a new one needs its slot. Sending trims the input, strips newlines, cuts it to 44
 * characters, passes it to the submit callback and clears the field. Each text change is filtered
 * against the last accepted value. Setup supplies the callbacks, and a null callback is skipped.
 */
using UnityEngine;

public class UIDialogChat : UIDialogBase
{
    const string RES_PATH = "PageClanLobby/UIDialogChat";

    const int TEXT_MAX_LENGTH = 44;
    /// <summary>
    /// 22 characters. A message longer than this gets one newline after the 22nd character; a
    /// 30-character message becomes 22 + "\n" + 8.
    /// </summary>
    const int TEXT_LINE_LENGTH = TEXT_MAX_LENGTH / 2;
    const int HISTORY_MAX_COUNT = 100;

    [SerializeField] UIInput textInput;
    [SerializeField] GameObject cellLPrefab;
    [SerializeField] GameObject cellRPrefab;
    [SerializeField] UIScrollView historyScroll;
    [SerializeField] UITable historyTable;
    [SerializeField] UILabel placeholderLabel;

    System.Action<string> onSubmit = null;
    System.Action onClickPolicy = null;
    System.Action onClose = null;

    /// <summary>
    /// Ring buffer of history cells; cellArrayCurrentIndex is the next slot to fill, wrapping from
    /// 99 back to 0.
    /// </summary>
    GameObject[] cellArray;
    int cellArrayCurrentIndex;

    string currentValue = string.Empty;

    public static UIDialogChat Create(ResMng res)
    {
        return res.CreateDialog(Resources.Load(RES_PATH), false).GetComponent<UIDialogChat>();
    }

    void Awake()
    {
        cellArray = new GameObject[HISTORY_MAX_COUNT];
        cellArrayCurrentIndex = 0;
    }

    public void Setup (System.Action<string> onSubmit, System.Action onClickPolicy, System.Action onClose)
    {
        this.onSubmit = onSubmit;
        this.onClickPolicy = onClickPolicy;
        this.onClose = onClose;
    }

    public void Delete ()
    {
        Destroy (gameObject);
    }

    protected override void OnAndroidBackClick ()
    {
        OnClickClose ();
    }

    /// <summary>
    /// onClose runs before the dialog object is destroyed.
    /// </summary>
    public void OnClickClose()
    {
        if (onClose != null)
        {
            onClose ();
        }
        Delete ();
    }

    public void AddMessage(bool mySelf, ulong characterId, string name, string date, string message, System.Action<ulong, System.Action<ulong, Texture2D>> charaThumbnailLoadHandler, System.Action onClickCell)
    {
        var prefab = mySelf ? cellRPrefab : cellLPrefab;

        var cell = U.Instantiate(prefab, historyTable.transform).GetComponent<UIChatCell>();
        NGUITools.SetLayer(cell.gameObject, historyTable.gameObject.layer);

        //  条件付きで改行を挿入。
        if (message.Length > TEXT_LINE_LENGTH)
        {
            message = message.Insert(TEXT_LINE_LENGTH, "\n");
        }
        cell.Setup(name, message, characterId, charaThumbnailLoadHandler, null, date, onClickCell);

        AddCellHistory(cell.gameObject);
    }

    public void OnSendClick()
    {
        // Trim, newline removal and truncation run in that order; a 50-character entry is sent as
        // its first 44. If nothing is left, it returns without clearing the field.
        var value = textInput.value.Trim().Replace("\n", string.Empty);

        if (TEXT_MAX_LENGTH < value.Length)
        {
            value = value.Substring(0, TEXT_MAX_LENGTH);
        }

        if(string.IsNullOrEmpty(value)){
            return;
        }
        if(onSubmit != null)
        {
            onSubmit(value);
        }
        //  送信したら中身は空にする。
        textInput.value = string.Empty;
        currentValue = string.Empty;
        placeholderLabel.gameObject.SetActive (true);
    }

    public void OnTextChange()
    {
        // The filter is given the previous accepted value as well as the new text; storing the
        // result in currentValue makes it the baseline for the next change.
        textInput.value = UserInputFilter.FilterForSingleLine (currentValue, textInput.value);
        currentValue = textInput.value;
        textInput.label.text = textInput.value;

        placeholderLabel.gameObject.SetActive (string.IsNullOrEmpty (textInput.value));
    }

    void AddCellHistory(GameObject go)
    {
        // A slot holds a cell only after 100 messages have wrapped around. Unparenting first keeps
        // the table from laying out the cell, since Destroy takes effect later in the frame.
        if (cellArray[cellArrayCurrentIndex] != null)
        {
            cellArray[cellArrayCurrentIndex].transform.parent = null;
            Destroy(cellArray[cellArrayCurrentIndex]);
        }

        cellArray[cellArrayCurrentIndex] = go;

        if (++cellArrayCurrentIndex >= HISTORY_MAX_COUNT)
        {
            cellArrayCurrentIndex = 0;
        }

        historyTable.repositionNow = true;
        // A one-shot handler: after the next reposition it resets the scroll, then removes itself.
        historyTable.onReposition = () =>
        {
            historyScroll.ResetPosition();
            historyTable.onReposition = null;
        };
    }

    public void OnClickPolicy()
    {
        if (onClickPolicy != null)
        {
            onClickPolicy ();
        }
    }
}

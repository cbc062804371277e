/*
 * Shows one chat row. It hides itself in Awake and shows itself again only after Setup fills the
 * name, date and message; the icon is set later, when the thumbnail handler invokes its callback.
 */
using UnityEngine;

public class UIClanLobbyChatMessageCell : MonoBehaviour
{
    [SerializeField] UITexture iconTexture;
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel dateLabel;
    [SerializeField] UILabel messageLabel;

    UIWidget widget;

    /// <summary>
    /// Reads the UIWidget cached in Awake, so it is valid only after Awake has run.
    /// </summary>
    public float Height { get { return widget.height; } }

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        gameObject.SetActive(false);
    }

    public void Setup(ulong characterId, string name, string date, string message, System.Action<ulong, System.Action<ulong, Texture2D>> charaThumbnailLoadHandler)
    {
        charaThumbnailLoadHandler(characterId, (ulong id, Texture2D icon) =>
        {
            iconTexture.mainTexture = icon;
        });

        nameLabel.text = name;
        dateLabel.text = date;
        messageLabel.text = message;

        gameObject.SetActive(true);
    }
}

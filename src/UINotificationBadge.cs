/*
 * Shows or hides a small badge that displays either a numeric count or an exclamation mark. It
 * starts hidden, and each Show method reactivates it before setting the label.
 */
using UnityEngine;

public class UINotificationBadge : MonoBehaviour
{
    /// <summary>
    /// Exclamation character for notification.
    /// </summary>
    private const string Exclamation = "!";

    [SerializeField]
    private UILabel label;

    void Awake()
    {
        this.gameObject.SetActive(false);
    }

    [ContextMenu("Hide Badge")]
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    [ContextMenu("Show Count")]
    void ShowCountExample()
    {
        // Context-menu preview; negative counts print unchanged, so this shows "-1".
        ShowCount(-1);
    }

    public void ShowCount(long count)
    {
        this.gameObject.SetActive(true);
        this.label.text = count.ToString();
    }

    [ContextMenu("Show Exclamation")]
    public void ShowExclamation()
    {
        this.gameObject.SetActive(true);
        this.label.text = Exclamation;
    }
}

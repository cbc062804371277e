/*
 * Displays one inventory item: the cell stays hidden from Awake until Setup fills its labels and
 * shows it. The thumbnail is requested through a caller-supplied loader whose callback may run
 * after Setup returns.
 */
using UnityEngine;

public class UIItemCell : MonoBehaviour
{
    [SerializeField]
    private UITexture thumbnail;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel counter;

    [SerializeField]
    private UILabel description;

    void Awake()
    {
        this.gameObject.SetActive(false);
    }

    public void Setup(ViewModel.ItemInventory itemInventory, System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        loadThumbnailTexture(itemInventory.ItemId, (ulong id, Texture2D texture) =>
        {
            // Unity reports a destroyed component as null, so a late callback does nothing.
            if (this == null)
            {
                return;
            }
            this.thumbnail.mainTexture = texture;
        });

        this.nameLabel.text = itemInventory.Name;
        this.counter.text = Localization.Format("DIC_COUNT_FORMAT1", itemInventory.Count);
        this.description.text = itemInventory.Description;

        this.gameObject.SetActive(true);
    }
}

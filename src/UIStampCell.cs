/*
 * Fills a stamp row with a character icon loaded through the given handler, a name and the stamp
 * image; name and stamp are set at once, the icon whenever the handler calls back.
 */
using UnityEngine;
using System;

public class UIStampCell : MonoBehaviour
{
    [SerializeField] UITexture iconTexture;
    [SerializeField] UILabel nameLabel;
    [SerializeField] UITexture stampTexture;

    public void Setup(string name, Texture2D stamp,ulong charaId, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
    {
        charaThumbnailLoadHandler(charaId,delegate (ulong id, Texture2D icon) {
            iconTexture.mainTexture = icon;
        });

        nameLabel.text = name;
        stampTexture.mainTexture = stamp;
    }
}

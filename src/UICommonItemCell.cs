using System;
using UnityEngine;

/// <summary>
/// Common item thumbnail cell: a texture with an optional name, count text, lost mark and badge.
/// Filled with SetupForItem, a click reports the item ID.
/// </summary>
public class UICommonItemCell : MonoBehaviour
{
	[SerializeField] private UITexture thumbnail;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel countLabel;
	[SerializeField] private GameObject lostMark;
	[SerializeField] private UISprite badgeSprite;
	[SerializeField] private GameObject mask;

	private ulong itemId;
	private Action<ulong> onClick;

	public void Setup(Texture2D texture)
	{
		Setup(texture, null, null, false, null);
	}

	/// <summary>
	/// A null or empty name, count text or badge sprite name hides that part.
	/// </summary>
	public void Setup(Texture2D texture, string name, string countText, bool isLost, string badge)
	{
		thumbnail.mainTexture = texture;
		SetLabel(nameLabel, name);
		SetLabel(countLabel, countText);
		lostMark.SetActive(isLost);
		badgeSprite.gameObject.SetActive(!string.IsNullOrEmpty(badge));
		badgeSprite.spriteName = badge;
	}

	public void SetupForItem(ulong itemId, string name, string countText, bool isLost, Texture2D texture, Action<ulong> onClick = null)
	{
		Setup(texture, name, countText, isLost, null);
		this.itemId = itemId;
		this.onClick = onClick;
	}

	public void ShowMask(bool show)
	{
		mask.SetActive(show);
	}

	private void SetLabel(UILabel label, string text)
	{
		label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		label.text = text;
	}

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(itemId);
		}
	}
}

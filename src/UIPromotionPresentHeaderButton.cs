/*
 * A header button that shows a texture, toggles a selected overlay that Awake starts hidden, and
 * runs the click action given to Setup. Clicks before Setup do nothing.
 */
using UnityEngine;
using System;

public class UIPromotionPresentHeaderButton : MonoBehaviour
{
	[SerializeField]
	private UITexture texture;

	[SerializeField]
	private UISprite selectedSprite;

	private Action onClick;

	public ulong Priority { get; set; }

	private void Awake()
	{
		this.selectedSprite.gameObject.SetActive(false);
	}

	public void Setup(Texture2D texture, Action onClick)
	{
		this.texture.mainTexture = texture;
		this.onClick = onClick;
	}

	public void SetSelected(bool selected)
	{
		this.selectedSprite.gameObject.SetActive(selected);
	}

	public void OnClickButton()
	{
		if (this.onClick != null)
		{
			this.onClick();
		}
	}
}

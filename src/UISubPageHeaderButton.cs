/*
 * Header button that shows a texture and toggles a selected marker. OnClickButton calls the action
 * given to Setup, and clicks do nothing while no action is set.
 */
using UnityEngine;
using System;

public class UISubPageHeaderButton : MonoBehaviour
{
	[SerializeField]
	private UITexture texture;

	[SerializeField]
	private UISprite selectedSprite;

	public ulong Priority { get; set; }

	private Action onClick;

	void Awake()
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
		if( null != this.onClick )
		{
			this.onClick();
		}
	}
}

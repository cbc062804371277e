using System;
using UnityEngine;

/// <summary>
/// One stamp key of the emoticon keyboard: shows its stamp and reports a click.
/// </summary>
public class EmoKey : MonoBehaviour
{
	[SerializeField] private UI2DSprite sprite;
	private Action onClick;

	public void Setup(Sprite stamp, Action onClick)
	{
		sprite.sprite2D = stamp;
		this.onClick = onClick;
	}

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}
}

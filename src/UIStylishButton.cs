/*
 * Gives a button a shared feel on Awake: a slight press scale, the configured sound effect and,
 * unless disabledOverwriteColor is set, white tint in every state. SetButtonSprite relies on the
 * UIButton obtained in Awake.
 */
using UnityEngine;

public class UIStylishButton : MonoBehaviour
{
	[SerializeField] private bool disabledOverwriteColor = false;

	private UIButton uiButton;

	/// <summary>
	/// 利用するボタンSE.
	/// </summary>
	[SerializeField]
	private SeType seType = SeType.SePushButton;

	void Awake()
	{
		UIButtonScale btnScale = this.gameObject.AddOrGetComponent<UIButtonScale>();

		btnScale.hover = Vector3.one;
		// Pressing scales to 108 percent in 0.05 seconds; hover keeps normal size.
		btnScale.pressed = Vector3.one * 1.08f;
		btnScale.duration = 0.05f;

		var soundButton = this.gameObject.AddOrGetComponent<SoundButton>();
		soundButton.type = seType;

		this.uiButton = this.gameObject.AddOrGetComponent<UIButton>();
		if (!this.disabledOverwriteColor)
		{
			this.uiButton.defaultColor = Color.white;
			this.uiButton.hover = Color.white;
			this.uiButton.pressed = Color.white;
			this.uiButton.disabledColor = Color.white;
		}
	}

	public void SetButtonSprite(string spriteName)
	{
		this.uiButton.normalSprite = spriteName;
	}
}

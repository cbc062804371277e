using UnityEngine;

/// <summary>
/// Plays its sound effect when the button it sits on is clicked.
/// </summary>
public class SoundButton : MonoBehaviour
{
	public SeType type = SeType.SePushButton;

	private void OnClick()
	{
		var button = GetComponent<UIButton>();
		if (enabled && (button == null || button.isEnabled))
		{
			AudioPlayer.GetInstance().PlaySE(type);
		}
	}
}

/*
 * Back-key receiver for dialogs: it always reports the key as handled and hands the action to
 * OnAndroidBackClick.
 */
using UnityEngine;

public abstract class UIDialogBase : MonoBehaviour, IBackKeyEventReceiver
{
	public bool OnBackKeyPressed()
	{
		OnAndroidBackClick();

		return true;
	}

	protected abstract void OnAndroidBackClick();
}

/*
 * Shows or hides the prologue and forwards the skip button to the callback passed to Setup.
 */
using UnityEngine;

public class UIPageTutorial : MonoBehaviour
{
	// UI delegate
	private System.Action skipPrologueHandler;

	[SerializeField] GameObject prologue;
	[SerializeField] UIButton skipPrologueButton;


	public void Setup(System.Action skipPrologueCallback)
	{
		skipPrologueHandler = skipPrologueCallback;

		// Android・iPhone端末ではスキップボタンを非表示
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			skipPrologueButton.gameObject.SetActive(false);
		}
		else 
		{
			skipPrologueButton.gameObject.SetActive(true);
		}
	}

	public void SkipPrologue()
	{
		// Setup must run first, or the handler is null and this call throws.
		skipPrologueHandler();
	}

	/// <summary>
	/// プロローグの表示を切り替える
	/// </summary>
	/// <param name="isActivePrologue">表示・非表示</param>
	public void SetActivePrologue(bool isActivePrologue)
	{
		prologue.SetActive(isActivePrologue);
	}
}

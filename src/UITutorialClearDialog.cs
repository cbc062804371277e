/*
 * Shows one tutorial-cleared dialog at a time. Create removes any earlier one, plays a sound and
 * builds the prefab through ResMng. ClearType fills in the text, icon and title sprite. While the
 * dialog exists, Update locks finger gestures every frame, and Delete or OnDestroy unlocks them.
 */
using UnityEngine;

public class UITutorialClearDialog : UIDialogBase
{
	private const string RES_PATH = "PageTutorial/UITutorialClearDialog";

	/// <summary>
	/// GameObject of the dialog currently shown, shared by every static member.
	/// </summary>
	private static GameObject instance;

	// -------------------------------------------------- 
	// UI

#pragma warning disable 0649

	[SerializeField] UISprite openTitleSprite;
	[SerializeField] UISprite clearTitleSprite;
	[SerializeField] UISprite iconSprite;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel buttonLabel;

#pragma warning restore 0649

	private System.Action _onClickHandler;

	public System.Action OnClickHandler
	{
		set
		{
			_onClickHandler = value;
		}
	}

	private TutorialClearType _clearType;

	public TutorialClearType ClearType
	{
		get
		{
			return _clearType;
		}
		set
		{
			// A fresh dialog starts at the default enum value, so assigning that value does not
			// refresh the labels.
			if (_clearType == value)
			{
				return;
			}

			_clearType = value;

			descriptionLabel.text = TutorialClearTypeExtension.Description(_clearType);
			iconSprite.spriteName = TutorialClearTypeExtension.IconSpriteName(_clearType);
			buttonLabel.text = TutorialClearTypeExtension.ButtonTitle(_clearType);

			// Types not listed keep the prefab's sprite state.
			switch (_clearType)
			{
				case TutorialClearType.DisplayedFirstLandedHome:
					openTitleSprite.enabled = false;
					clearTitleSprite.enabled = true;
					break;

				case TutorialClearType.DisplayedOptionalEquipment:
				case TutorialClearType.DisplayedEventQuest:
				case TutorialClearType.DisplayedMultiQuest:
					openTitleSprite.enabled = true;
					clearTitleSprite.enabled = false;
					break;
			}
		}
	}

	public static UITutorialClearDialog Create(ResMng res)
	{
		if (instance)
		{
			// An earlier dialog is destroyed before the new one is made.
			Delete();
		}

		Object resource = Resources.Load(RES_PATH);

		AudioPlayer.GetInstance().PlaySE(SeType.SeBattleSkill);

		instance = res.CreateDialog(resource, true);
		return instance.GetComponent<UITutorialClearDialog>();
	}

	public static UITutorialClearDialog Create(ResMng res, TutorialClearType clearType, System.Action onClickHandler)
	{
		UITutorialClearDialog dialog = Create(res);
		// ClearType is set before the handler, right after Create.
		dialog.ClearType = clearType;
		dialog.OnClickHandler = onClickHandler;
		return dialog;
	}

	public static void Delete()
	{
		if (instance)
		{
			Destroy(instance);
			instance = null;
		}
		// Unlocks gestures and unloads unused assets even when no dialog exists.
		MainCtrl.UnLockFingerGestures();
		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		// Re-locks gestures each frame while the dialog is alive.
		MainCtrl.LockFingerGestures();
	}

	void OnDestroy ()
	{
		MainCtrl.UnLockFingerGestures();
	}

	// -------------------------------------------------- 
	// UI Delegate

	public void OnClickPositiveButton()
	{
		// If the handler opened a new dialog through Create, instance changes, and that new dialog
		// is not deleted.
		GameObject current = instance;
		if (null != _onClickHandler)
		{
			_onClickHandler();
		}
		if (instance == current)
		{
			Delete();
		}
	}

	// -------------------------------------------------- 
	// Main

	protected override void OnAndroidBackClick ()
	{
	}
}

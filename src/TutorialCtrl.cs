/*
 * Runs the first-time tutorial as a chain of callbacks: tutorial downloads, prologue camera
 * motion, scenario 1, tutorial battle, battle-result scenario, then name sign-up.
 * isTutorialRunning keeps the UI alive while the chain passes through the download and battle
 * pages, which come back here through ChangePage. Completion of the prologue and of the
 * battle-result scenario is stored through TutorialPlayerPrefs, so those steps are skipped when
 * the chain runs again. Later pages also use this class to show tutorial-clear dialogs after
 * unlocking quests, to mask widgets, and to get slices of multiplayer bundle keys to download
 * ahead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialCtrl : BasePageCtrl
{
	public const ulong UNLOCK_OPTIONAL_EQUIPMENT_QUEST_ID = 204uL;

	public const ulong UNLOCK_EVENT_QUEST_QUEST_ID = 211uL;

	public const ulong UNLOCK_MULTI_QUEST_QUEST_ID = 313uL;

	private const string RES_UI_MASK = "PageMask/UIPageMask";

	private const string RES_KEY_UI = "ui_tutorial";

	private const int TUTORIAL_SCENARIO_ID = 1;

	private const int BATTLE_RESULT_TUTORIAL_SCENARIO_ID = 2;

	private const float DURATION = 60f;

	private const string PREDOWNLOAD_PROGRESS_PLAYER_PREFS_KEY = "PredownloadProgress";

	private const int PREDOWNLOAD_DIVISION = 30;

	private UIPageTutorial ui;

	private ResMng.Item[] items;

	private bool isTutorialRunning;

	private UIMaskPage maskPage;

	/// <summary>
	/// Kept in PlayerPrefs so predownload slices resume across launches; the setter saves at once.
	/// </summary>
	private int PredownloadProgress
	{
		get
		{
			return PlayerPrefs.GetInt(PREDOWNLOAD_PROGRESS_PLAYER_PREFS_KEY, 0);
		}
		set
		{
			PlayerPrefs.SetInt(PREDOWNLOAD_PROGRESS_PLAYER_PREFS_KEY, value);
			PlayerPrefs.Save();
		}
	}

	private void Awake()
	{
		items = new ResMng.Item[1]
		{
			new ResMng.Item(RES_KEY_UI, "PageTutorial/UIPageTutorialRoot")
		};
	}

	public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		Main.SetClearColor(Color.black);
		Main.PageUnlock(true);
		// Coming back from the download or battle page while the chain runs only shows the
		// existing UI again, instead of restarting the chain.
		if (isTutorialRunning)
		{
			if ((bool)ui)
			{
				ui.gameObject.SetActive(true);
			}
		}
		else
		{
			isTutorialRunning = true;
			Main.Res.Load(items, delegate
			{
				Main.SetClearColor(Color.black);
				ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageTutorial>();
				// Hidden until the download step hands control back, when the reentry branch above
				// shows it.
				ui.gameObject.SetActive(false);
				StartTutorialDownload(delegate
				{
					ui.SetActivePrologue(true);
					Main.Scenario.Init();
					StartPrologue(delegate
					{
						ui.SetActivePrologue(false);
						AudioPlayer.GetInstance().PlayBGM(BgmType.BgmQuest);
						StartScenario(delegate
						{
							StartTutorialBattle(delegate
							{
								TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialBattleClear);
								AudioPlayer.GetInstance().PlayBGM(BgmType.BgmQuest);
								StartBattleResultScenario(delegate
								{
									TutorialPlayerPrefs.FinishTutorial(TutorialPlayerPrefs.PLAYER_PREFS_KEY_BATTLE_RESULT_SCENARIO);
									Main.ChangePage<SignUpPlayerNameCtrl>(null, true);
									// Cleared only at the very end, so OnDeactive keeps the UI for
									// the whole chain.
									isTutorialRunning = false;
								});
							});
						});
					});
				});
			});
		}
	}

	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		// While the tutorial runs the UI is only hidden, so the chain can resume on return; it is
		// destroyed only after the chain ends.
		if (!isTutorialRunning)
		{
			Main.Res.DestroyUI(RES_KEY_UI);
		}
		if ((bool)ui)
		{
			ui.gameObject.SetActive(false);
		}
		Main.SetBGCameraAction<BGBasicCameraAction>(null);
	}

	/// <summary>
	/// Runs the tutorial tasks on the download page, comes back here, and queues the remaining
	/// tasks without master data sync; those move to home on their own when done. finishCallback
	/// runs right after queuing, so the prologue plays while the rest downloads.
	/// </summary>
	private void StartTutorialDownload(System.Action finishCallback)
	{
		Main.SetBG(null);
		Main.PageUnlock(false);
		Main.ChangePage<DownloadCtrl>((IPageEvent)null, true);
		Main.Pages.DownloadCtrl.StartTutorialTasks(delegate
		{
			Main.ChangePage<TutorialCtrl>((IPageEvent)null, true);
			Main.Pages.DownloadCtrl.StartTasksWithoutMasterDataSyncIfNoTask(delegate
			{
				Main.Pages.HomeCtrl.SetupBeforeFirstChangePage();
				Main.ChangePage<HomeCtrl>((IPageEvent)null, true);
			});
			finishCallback();
		});
	}

	private void StartPrologue(System.Action finishCallback)
	{
		SetBG();
		if (TutorialPlayerPrefs.isFinishTutorial(TutorialPlayerPrefs.PLAYER_PREFS_KEY_TUTORIAL_PROLOGE))
		{
			finishCallback();
			return;
		}
		TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialPrologue);
		// The prologue ends either when the 60-second camera motion completes or when the UI
		// callback fires, which also cancels the motion; both paths mark it finished.
		BGAnimationCameraAction cameraAction = Main.SetBGCameraAction<BGAnimationCameraAction>(delegate(BGAnimationCameraAction action)
		{
			action.SetDuration(DURATION);
		});
		cameraAction.onCameraMotionEnd += delegate
		{
			TutorialPlayerPrefs.FinishTutorial(TutorialPlayerPrefs.PLAYER_PREFS_KEY_TUTORIAL_PROLOGE);
			finishCallback();
		};
		ui.Setup(delegate
		{
			TutorialPlayerPrefs.FinishTutorial(TutorialPlayerPrefs.PLAYER_PREFS_KEY_TUTORIAL_PROLOGE);
			cameraAction.CancelMotion();
			finishCallback();
		});
	}

	private void StartScenario(System.Action finishCallback)
	{
		TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialScenario1);
		Main.Scenario.StartScenario(TUTORIAL_SCENARIO_ID, delegate
		{
			finishCallback();
		});
	}

	private void StartTutorialBattle(System.Action finishCallback)
	{
		// Background downloads stay paused during the battle and resume in its completion callback
		// before the page returns here.
		Main.Res.Bundle.PauseDownload = true;
		TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialBattleLoading);
		Main.ChangePage<BattleCtrl>(null, true);
		GetComponent<BattleCtrl>().SetupTutorialBattle(delegate
		{
			Main.Res.Bundle.PauseDownload = false;
			finishCallback();
			Main.ChangePage<TutorialCtrl>((IPageEvent)null, true);
		});
	}

	private void StartBattleResultScenario(System.Action finishCallback)
	{
		if (TutorialPlayerPrefs.isFinishTutorial(TutorialPlayerPrefs.PLAYER_PREFS_KEY_BATTLE_RESULT_SCENARIO))
		{
			finishCallback();
			return;
		}
		TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialScenario2);
		SetBG();
		Main.Scenario.StartScenario(BATTLE_RESULT_TUTORIAL_SCENARIO_ID, delegate
		{
			finishCallback();
		});
	}

	private void SetBG()
	{
		Main.Image.LoadTutoriaDownloadImage(delegate(Texture2D texture)
		{
			Main.SetBGTexture(texture);
		});
	}

	/// <summary>
	/// Checks in a fixed order and shows at most one dialog per call, returning true when it does.
	/// The first-home dialog comes before all others; each of the rest also needs its unlocking
	/// quest cleared, and its callback records the dialog and leads to the page being introduced.
	/// </summary>
	public bool DisplayTutorialClearDialogIfNeeded()
	{
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedFirstLandedHome))
		{
			UITutorialClearDialog.Create(Main.Res, TutorialClearType.DisplayedFirstLandedHome, delegate
			{
				TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialFinished);
				Main.Model.User.UpdateTutorial(TutorialClearType.DisplayedFirstLandedHome, null);
			});
			return true;
		}
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment) && Main.Model.User.IsCleardQuest(UNLOCK_OPTIONAL_EQUIPMENT_QUEST_ID))
		{
			UITutorialClearDialog.Create(Main.Res, TutorialClearType.DisplayedOptionalEquipment, delegate
			{
				Main.Model.User.UpdateTutorial(TutorialClearType.DisplayedOptionalEquipment, null);
				Main.ChangePage<PartyCtrl>(new ArgsPageEvent(new string[] { "party_ctrl_tutorial_mask_event" }), true);
			});
			return true;
		}
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedEventQuest) && Main.Model.User.IsCleardQuest(UNLOCK_EVENT_QUEST_QUEST_ID))
		{
			UITutorialClearDialog.Create(Main.Res, TutorialClearType.DisplayedEventQuest, delegate
			{
				Main.Model.User.UpdateTutorial(TutorialClearType.DisplayedEventQuest, null);
				if (Main.ActiveCtrlType == typeof(QuestCtrl))
				{
					GetComponent<QuestCtrl>().OnReceivedEvents(new ArgsPageEvent(new string[] { "quest_ctrl_tutorial_mask_chapter_list" }));
				}
				else
				{
					Main.ChangePage<QuestCtrl>(new ArgsPageEvent(new string[] { "quest_ctrl_tutorial_mask_chapter_list" }), true);
				}
			});
			return true;
		}
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest) && Main.Model.User.IsCleardQuest(UNLOCK_MULTI_QUEST_QUEST_ID))
		{
			UITutorialClearDialog.Create(Main.Res, TutorialClearType.DisplayedMultiQuest, delegate
			{
				Main.Model.User.UpdateTutorial(TutorialClearType.DisplayedMultiQuest, null);
				if (Main.ActiveCtrlType == typeof(HomeCtrl))
				{
					Main.Pages.HomeCtrl.MaskFooterMultiButton();
				}
				else
				{
					Main.ChangePage<HomeCtrl>(new ArgsPageEvent(new string[] { "home_ctrl_tutorial_mask_multi" }), true);
				}
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tells whether clearing the given quest leads to a tutorial-clear dialog; unlike
	/// DisplayTutorialClearDialogIfNeeded, it does not check the first-home entry.
	/// </summary>
	public bool IsNeedDisplayTutorialClearDialog(ulong questId)
	{
		if (questId == UNLOCK_OPTIONAL_EQUIPMENT_QUEST_ID && !Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedOptionalEquipment))
		{
			return true;
		}
		if (questId == UNLOCK_EVENT_QUEST_QUEST_ID && !Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedEventQuest))
		{
			return true;
		}
		if (questId == UNLOCK_MULTI_QUEST_QUEST_ID && !Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// An existing mask is reused; otherwise the mask prefab is loaded and applied in the load
	/// callback.
	/// </summary>
	public void MaskPage(UIWidget targetWidget)
	{
		if ((bool)maskPage)
		{
			maskPage.Mask(targetWidget);
			return;
		}
		Main.Res.Load(new ResMng.Item[1]
		{
			new ResMng.Item(RES_UI_MASK, RES_UI_MASK)
		}, delegate
		{
			maskPage = Main.Res.CreateUI(RES_UI_MASK, true).GetComponent<UIMaskPage>();
			maskPage.Mask(targetWidget);
		});
	}

	public void UnMaskPage()
	{
		if ((bool)maskPage)
		{
			// Clearing the reference makes the next MaskPage load a new mask.
			maskPage = null;
			Main.Res.DestroyUI(RES_UI_MASK, true);
		}
	}

	/// <summary>
	/// Returns null once the multiplayer dialog has been shown, and all multi keys for the
	/// unlocking quest. Any other quest gets the next slice of one thirtieth, and progress
	/// advances: 95 keys give slice 3 by integer division, so progress 0 yields keys 0 to 2 and
	/// becomes 3. Fewer than 30 keys give empty slices.
	/// </summary>
	public IEnumerable<string> GetPredownloadBundleKeysForQuest(ulong questId)
	{
		if (Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest))
		{
			return null;
		}
		if (questId == UNLOCK_MULTI_QUEST_QUEST_ID)
		{
			return Main.Res.Bundle.GetKeysForSituation("multi");
		}
		IEnumerable<string> keysForSituation = Main.Res.Bundle.GetKeysForSituation("multi");
		int predownloadProgress = PredownloadProgress;
		int sliceSize = keysForSituation.Count() / PREDOWNLOAD_DIVISION;
		PredownloadProgress += sliceSize;
		return keysForSituation.Skip(predownloadProgress).Take(sliceSize);
	}
}

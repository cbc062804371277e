/*
 * Runs the party-selection step for single-player quests, using the quest and partner chosen on
 * the QuestCtrl attached to the same GameObject. Each party is shown with that partner attached
 * and with the partner's power added to the party total. On confirm, the leader's power is
 * checked, the party is saved on the server, and a story scenario plays first for
 * ScenarioAndBattle quests. A solo battle room is then requested, a start-battle message is sent
 * and the page switches to BattleCtrl. Failures restore the UI, header and background, or return
 * to a quest chapter list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoloPartySelectCtrl : BasePageCtrl
{
	private const string RES_KEY_UI = "ui_solo_party_select";

	private ResMng.Item[] items;

	private UIPagePartySelect ui;

	private bool isUiSetupped;

	private ulong selectedPartyId;

	/// <summary>
	/// Source of SelectedQuestID and SelectedPartnerInfo for every step of this page.
	/// </summary>
	private QuestCtrl questCtrl;

	/// <summary>
	/// The partner's profile, fetched on the first press of the partner thumbnail and reused after
	/// that; cleared on each activation so an earlier partner is never shown.
	/// </summary>
	private FriendBody.Body partnerDataCache;

	private void Awake()
	{
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PagePartySelect/UIPagePartySelectRoot")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		UIDialogProcess.Create(Main.Res);
		this.selectedPartyId = Main.Model.User.GetSelectedParty().Id();
		// The component lookup only runs on the first activation; after that the cached reference
		// is reused.
		this.questCtrl = (this.questCtrl ?? base.GetComponent<QuestCtrl>());
		this.partnerDataCache = null;
		Main.Res.Load(this.items, delegate
		{
			this.ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPagePartySelect>();
			this.UiSetup();
			// The progress dialog is deleted here rather than in UiSetup, unlike the multiplayer
			// page.
			UIDialogProcess.Delete();
			Main.PageUnlock(true);
			TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpQuestPartySelect);
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		this.ui = null;
		Main.Res.DestroyUI(RES_KEY_UI, true);
		this.isUiSetupped = false;
	}

	private void UiSetup()
	{
		this.SetupHeaderAndFooter();
		List<PartySelectInfo> partySelectInfos = Main.Model.User.GetPartySelectInfos();
		// Every party gets the same selected partner attached.
		QuestPartnerInfo selectedPartnerInfo = base.GetComponent<QuestCtrl>().SelectedPartnerInfo;
		for (int i = 0; i < partySelectInfos.Count; i++)
		{
			partySelectInfos[i].SetPartner(selectedPartnerInfo);
		}
		string questTitle = Main.Model.Quest.GetQuest(this.questCtrl.SelectedQuestID).Name();
		// A required power of 0 is passed, because the requirement is checked on confirm instead.
		this.ui.Setup(partySelectInfos, questTitle, Main.Model.User.GetSelectedParty().Id(), true, new Action(this.OnEnterButtonClick), new Action<ulong>(this.OnSwipeCallback), new Action<UICharacterCell>(this.OnCharaThumbnailPress), new Action<ulong, Action<ulong, Texture2D>>(this.CharaThumbnailLoadHandler), 0uL);
		this.isUiSetupped = true;
		// Must follow Setup: it adds the partner's power in place, e.g. a party total of 3000 with
		// a partner at 800 becomes 3800, then pushes the totals and shows the UI.
		this.AddTotalPowerWithPartner(partySelectInfos, selectedPartnerInfo);
	}

	private void SetupHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_QUEST_PARTY_SELECT")), "quest", null, null);
	}

	private void AddTotalPowerWithPartner(List<PartySelectInfo> partySelectInfos, QuestPartnerInfo partnerInfo)
	{
		for (int i = 0; i < partySelectInfos.Count; i++)
		{
			partySelectInfos[i].partyTotalPower += partnerInfo.totalPower;
		}
		this.ui.SetupPartyTotalPowerWithPartner(partySelectInfos);
		this.ui.gameObject.SetActive(true);
	}

	private void OnEnterButtonClick()
	{
		ulong leaderUnitId = Main.Model.User.GetParty(this.selectedPartyId).PlayerUnit1Id();
		PlayerUnits unit = Main.Model.User.GetPlayerUnit(leaderUnitId);
		ulong totalPower = StatusUtility.GetTotalPower(Main.Model.User.GetUnitInfo(unit));
		Quests quest = Main.Model.Quest.GetQuest(this.questCtrl.SelectedQuestID);
		// Only the leader's own power is compared, without the partner's.
		if (totalPower < quest.RequiredTotalPower())
		{
			UIDialog uidialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			string title = quest.Name();
			string message = Localization.Get("DIC_QUEST_JOIN_CONDITION_ERROR_DIALOG_MESSAGE");
			uidialog.Setup(title, message, delegate(UIDialog.ButtonType type)
			{
			});
			return;
		}
		this.UpdateCurrentParty();
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		if (this.ui && this.isUiSetupped)
		{
			this.ui.OnSwipe(gesture);
		}
	}

	private void OnSwipeCallback(ulong selectedPartyId)
	{
		this.selectedPartyId = selectedPartyId;
	}

	private void OnCharaThumbnailPress(UICharacterCell pressedCell)
	{
		// A cell without a PlayerUnit is treated as the partner's cell, and its details are shown
		// through the friend description dialog.
		if (pressedCell.PlayerUnit != null)
		{
			Main.Pages.CharaDescriptionDialog.Show(pressedCell.PlayerUnit, delegate
			{
				this.ui.gameObject.SetActive(true);
				this.SetupHeaderAndFooter();
			}, delegate
			{
				this.ui.gameObject.SetActive(false);
			}, false);
		}
		else
		{
			if (this.partnerDataCache != null)
			{
				Main.Pages.CharaDescriptionDialog.ShowForFirend(this.partnerDataCache, delegate
				{
					this.ui.gameObject.SetActive(true);
					this.SetupHeaderAndFooter();
				}, delegate
				{
					this.ui.gameObject.SetActive(false);
				}, false);
				return;
			}
			// On the first press, the partner profile is requested from the server and cached
			// before showing it.
			UIDialogProcess.Create(Main.Res);
			QuestPartnerInfo selectedPartnerInfo = base.GetComponent<QuestCtrl>().SelectedPartnerInfo;
			Main.Model.Friend.RequestPlayersDescription(selectedPartnerInfo.playerId, delegate(FriendBody.Body friendBody)
			{
				this.partnerDataCache = friendBody;
				UIDialogProcess.Delete();
				Main.Pages.CharaDescriptionDialog.ShowForFirend(this.partnerDataCache, delegate
				{
					this.ui.gameObject.SetActive(true);
					this.SetupHeaderAndFooter();
				}, delegate
				{
					this.ui.gameObject.SetActive(false);
				}, false);
			}, delegate(bool isAppHandleError)
			{
				UIDialogProcess.Delete();
				Main.Error.ShowCommonErrorDialog(null, null);
			});
		}
	}

	private void UpdateCurrentParty()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
		Main.Model.User.UpdateCurrentParty(this.selectedPartyId, delegate
		{
			UIDialogProcess.Delete();
			this.StartScenario();
		}, delegate(bool isAppHandleError)
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				Main.Error.ShowCommonErrorDialog(null, null);
			}
		});
	}

	private void StartScenario()
	{
		// Hidden before any scenario plays; every path below either re-shows it or leaves the
		// page.
		this.ui.gameObject.SetActive(false);
		Quests quest = Main.Model.Quest.GetQuest(this.questCtrl.SelectedQuestID);
		if (quest.GetQuestType() == Quests.QuestType.ScenarioAndBattle)
		{
			// On a normal end, the clear colour and background are reset before the battle
			// request. On failure, the error is shown and the party UI is restored.
			Main.Scenario.StartScenario(this.questCtrl.SelectedQuestID, delegate(bool isNormallyEnd, string errorDetail)
			{
				if (isNormallyEnd)
				{
					Main.SetClearColor(Color.white);
					Main.SetBG(null);
					this.Sortie();
				}
				else
				{
					Main.Error.ShowCommonErrorDialog(errorDetail, null);
					this.ui.gameObject.SetActive(true);
					this.SetupHeaderAndFooter();
				}
			});
		}
		else
		{
			this.Sortie();
		}
	}

	private void Sortie()
	{
		ulong questId = this.questCtrl.SelectedQuestID;
		ulong supportPlayerId = this.questCtrl.SelectedPartnerInfo.playerId;
		Chapters chapter = Main.Model.Quest.GetChapter(Main.Model.Quest.GetQuest(this.questCtrl.SelectedQuestID).ChapterId());
		// A closed event chapter is refused before any request is made, and closing the error
		// dialog returns to the chapter list.
		if (Main.Model.Quest.IsEventChapter(chapter) && !Main.Model.Quest.IsEventOpen(chapter))
		{
			Main.Error.ShowCommonErrorDialog(Localization.Get("DIC_QUEST_EVENT_CLOSED_ERROR"), delegate
			{
				this.BackToQuestTop(chapter);
			});
		}
		else
		{
			TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.PlayQuest, questId, 0L);
			Main.PageLock();
			Main.Model.Quest.RequestRoomsSolo(questId, supportPlayerId, delegate(RoomSocket socket)
			{
				Main.PageUnlock(false);
				base.GetComponent<BattleCtrl>().Socket = socket;
				BPStartBattle message = new BPStartBattle();
				// BPStartBattle is sent on the new socket before the page changes, and BattleCtrl
				// receives the same socket.
				socket.Send(message);
				Main.ChangePage<BattleCtrl>(null, true);
			}, delegate(bool isAppHandleError, Exception e)
			{
				Main.PageUnlock(false);
				this.ui.gameObject.SetActive(true);
				this.SetupHeaderAndFooter();
				// The background is reloaded because a scenario run may have cleared it.
				this.SetBg();
				if (!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog(e.Message, null);
				}
			}, delegate
			{
				Main.PageUnlock(false);
				UIDialog uidialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				string questTitle = this.questCtrl.SelectedQuestTitle;
				string message = Localization.Get("DIC_QUEST_EVENT_LOCKED_ERROR_DIALOG_MESSAGE");
				uidialog.Setup(questTitle, message, delegate(UIDialog.ButtonType buttonType)
				{
					this.BackToQuestTop(chapter);
				});
			});
		}
	}

	private void SetBg()
	{
		ulong chapterId = Main.Model.Quest.GetQuest(this.questCtrl.SelectedQuestID).ChapterId();
		Main.Image.LoadChapterBgImageWithChapterId(chapterId, delegate(Texture2D bg)
		{
			Main.SetBGTexture(bg);
		});
	}

	/// <summary>
	/// Event chapters return to the event chapter list; a null or ordinary chapter returns to the
	/// normal chapter list.
	/// </summary>
	private void BackToQuestTop(Chapters chapter)
	{
		if (chapter != null && Main.Model.Quest.IsEventChapter(chapter))
		{
			Main.ChangePage<QuestCtrl>(new ArgsPageEvent(new string[]
			{
				"quest_ctrl_back_event_chapter_list"
			}), true);
		}
		else
		{
			Main.ChangePage<QuestCtrl>(new ArgsPageEvent(new string[]
			{
				"quest_ctrl_back_chapter_list"
			}), true);
		}
	}
}

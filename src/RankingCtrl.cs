/*
 * OnActive loads the UI, picks an event chapter and adds one header tab per chapter, then
 * ShowBoard requests the chosen board from RankingModel and fills the table. The upper-right
 * button cycles the board through Daily, EventPlayer and EventClan, while the tabs choose the
 * chapter. requestCount tags each request, so replies to an older request, or replies arriving
 * after deactivation, are dropped without touching the table or the progress dialog. backPage
 * comes from PageEvent and defaults to home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stylish;
using UnityEngine;

/// <summary>
/// ランキングのコントローラ.
/// デイリー(総戦力), イベントのプレイヤー, イベントのクランの3種類を, ヘッダー右上のボタンで切り替える.
/// イベントのランキングは, ランキングを出すイベント章があるときだけ選べる. 章はヘッダーのタブで選ぶ.
/// </summary>
public class RankingCtrl : BasePageCtrl
{
	/// <summary>
	/// 戻り先のページ名を渡す
	/// </summary>
	public class PageEvent : IPageEvent
	{
		public PageEvent(string from)
		{
			this.From = from;
		}

		public string From { get; private set; }
	}

	private const string RES_KEY_UI = "ui_ranking";
	private const string RES_KEY_BG = "bg_download";

	private enum Board
	{
		Daily,
		EventPlayer,
		EventClan,
	}

	private static readonly string[] BOARD_LABEL_KEYS = new string[]
	{
		"DIC_RANKING_BUTTON_DAILY",
		"DIC_RANKING_BUTTON_EVENT_PLAYER",
		"DIC_RANKING_BUTTON_EVENT_CLAN",
	};

	private ResMng.Item[] items;
	private UIRankingTableView table;
	private string backPage = "home";
	private Board board;
	private EventChapters eventChapter;
	private List<EventChapters> eventChapters;
	private List<UIRankingHeaderButton> headerButtons = new List<UIRankingHeaderButton>();

	/// <summary>
	/// 切り替えを重ねたときに, 古い応答を捨てるための番号
	/// </summary>
	private int requestCount;

	private void Awake()
	{
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PageRanking/UIPageRankingRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_blur"),
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		var p = pageEvent as PageEvent;
		if (p != null)
		{
			// Without a PageEvent, the back page from an earlier activation is kept.
			this.backPage = p.From;
		}
		// Each activation starts on the daily board, whatever board was shown last time.
		this.board = Board.Daily;

		Main.Res.Load(this.items, () =>
		{
			Main.SetBG(RES_KEY_BG);
			var ui = Main.Res.CreateUI(RES_KEY_UI);
			this.table = ui.GetComponentInChildren<UIRankingTableView>();
			this.eventChapter = GetEventChapter();
			AddHeaderButtons(ui.GetComponentInChildren<UIRankingHeaderButton>(true));
			Main.PageUnlock();
			ShowBoard();
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		this.table = null;
		// Bumping the counter makes any reply still in flight fail the check in Show and onFail.
		this.requestCount++;
		Main.Res.DestroyUI(RES_KEY_UI);
		Main.Res.Unload(RES_KEY_BG);
	}

	/// <summary>
	/// ランキングを出すイベント章. 前に選んだ章がまだ出ていればそれ, なければ最初のもの, 1つもなければnull
	/// </summary>
	private EventChapters GetEventChapter()
	{
		ulong nowMilliSec = Main.Model.Api.ServerUnixTimestampMilliSecNow;
		// Server Unix milliseconds are added to the epoch as UTC. Example: 1,500 ms gives 1.5
		// seconds after the epoch.
		DateTime nowUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(nowMilliSec);
		var chapters = EventChaptersPeer.RetrieveNeedShowRanking(nowUtc, nowMilliSec);
		this.eventChapters = chapters;
		if (chapters.Count == 0)
		{
			return null;
		}
		ulong? selectedId = Main.Model.Ranking.DefaultEventChapterId;
		// Example: with chapters 7 and 9 and a remembered id of 9, chapter 9 is picked. A
		// remembered id of null or 5 picks chapter 7.
		return chapters.FirstOrDefault(c => c.Id() == selectedId) ?? chapters[0];
	}

	/// <summary>
	/// ランキングを出すイベント章ごとのタブを, テンプレートの隣に並べる
	/// </summary>
	private void AddHeaderButtons(UIRankingHeaderButton template)
	{
		this.headerButtons.Clear();
		foreach (var chapter in this.eventChapters)
		{
			// Each tab is a copy of the template under the same parent, and the template is found
			// even when inactive.
			var button = NGUITools.AddChild(template.transform.parent.gameObject, template.gameObject).GetComponent<UIRankingHeaderButton>();
			button.gameObject.SetActive(true);
			button.Setup(chapter.Id(), chapter.RankingTitle, OnHeaderButtonClick);
			this.headerButtons.Add(button);
		}
	}

	/// <summary>
	/// タブを押したらその章のイベントのランキングを出す (デイリーからはイベントのプレイヤーへ)
	/// </summary>
	private void OnHeaderButtonClick(ulong eventChapterId)
	{
		// Tab ids come from eventChapters, so this lookup matches the tab's own chapter.
		this.eventChapter = this.eventChapters.First(c => c.Id() == eventChapterId);
		if (this.board == Board.Daily)
		{
			this.board = Board.EventPlayer;
		}
		ShowBoard();
	}

	private void ShowBoard()
	{
		SetupHeaderAndFooter();
		foreach (var button in this.headerButtons)
		{
			button.Selected = button.EventChapterID == this.eventChapter.Id();
		}

		UIDialogProcess.Create(Main.Res);
		// With the prefix increment, this request takes the new counter value, so only the latest
		// ShowBoard call passes the checks.
		int request = ++this.requestCount;
		Action<Error> onFail = (error) =>
		{
			// A stale failure leaves the progress dialog and error reporting to the newer request.
			if (request != this.requestCount)
			{
				return;
			}
			UIDialogProcess.Delete();
			Main.Error.ShowError(error);
		};

		RankingModel model = Main.Model.Ranking;
		if (this.board == Board.Daily)
		{
			model.RequestRanking(onFail, (info) =>
			{
				Show(request, info, 0, Localization.Get("DIC_RANKING_TITLE_DAILY"), Localization.Get("DIC_RANKING_STATUS_TOTAL_POWER"));
			});
		}
		else
		{
			// The chapter is remembered so that GetEventChapter on the next visit selects it
			// again.
			model.DefaultEventChapterId = this.eventChapter.Id();
			// イベントのランキングはクランが0番, プレイヤーが1番
			int index = this.board == Board.EventClan ? 0 : 1;
			// index picks the entry of TopScoresList that Show passes to the table.
			model.RequestEventRanking(this.eventChapter.Id(), onFail, (info) =>
			{
				Show(request, info, index, this.eventChapter.RankingTitle, Localization.Get("DIC_RANKING_STATUS_EVENT_POINT"));
			});
		}
	}

	private void Show(int request, RankingInfo info, int index, string title, string statusTitle)
	{
		// A null table means the page was deactivated, so the reply is ignored.
		if (request != this.requestCount || this.table == null)
		{
			return;
		}
		UIDialogProcess.Delete();
		this.table.Setup(title, statusTitle, UIPageRanking.RankingType.Top, info.TopScoresList[index], CharaThumbnailLoadHandler, OnCharaThumbnailPress);
	}

	private void SetupHeaderAndFooter()
	{
		// 右上のボタンは次のランキングへの切り替え (イベントがなければ出さない)
		HomeCtrl.UpperRightAreaSetting upperRightArea = null;
		// With no event chapter the button is left out, so the board stays Daily.
		if (this.eventChapter != null)
		{
			// Example: on EventPlayer (1) the button shows the EventClan label, and on EventClan
			// (2) it wraps to Daily, since (2+1)%3 is 0.
			Board next = (Board)(((int)this.board + 1) % BOARD_LABEL_KEYS.Length);
			upperRightArea = HomeCtrl.UpperRightAreaSetting.Button(Localization.Get(BOARD_LABEL_KEYS[(int)next]), OnBoardButtonClick);
		}
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, HomeCtrl.TitleSetting.Localize("DIC_TITLE_RANKING"), this.backPage, null, upperRightArea);
	}

	private void OnBoardButtonClick()
	{
		this.board = (Board)(((int)this.board + 1) % BOARD_LABEL_KEYS.Length);
		ShowBoard();
	}

	/// <summary>
	/// プレイヤーのサムネを押したらそのプレイヤーの詳細を出す
	/// </summary>
	private void OnCharaThumbnailPress(ulong playerId, UICharacterCell cell)
	{
		UIDialogProcess.Create(Main.Res);
		Main.Model.Friend.RequestPlayersDescription(playerId, (friendBody) =>
		{
			UIDialogProcess.Delete();
			Main.Pages.CharaDescriptionDialog.ShowForFirend(friendBody, () =>
			{
				// The first callback shows the table again and restores this page's header and
				// footer, while the second hides the table.
				this.table.gameObject.SetActive(true);
				SetupHeaderAndFooter();
			}, () =>
			{
				this.table.gameObject.SetActive(false);
			});
		}, (isAppHandleError) =>
		{
			UIDialogProcess.Delete();
			// The failure flag is passed on to CommonErrorHandler after the progress dialog is
			// removed.
			Main.Error.CommonErrorHandler(isAppHandleError);
		});
	}
}

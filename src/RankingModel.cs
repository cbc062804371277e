/*
 * Wraps the ranking API calls: the normal ranking is one request, while the event ranking chains a
 * player request and then a clan request for the same chapter and merges both into one
 * RankingInfo. An error at any step goes to onFail and stops the chain, so onComplete runs at most
 * once per call. It also keeps the last selected event chapter id in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Stylish;

// 現在利用可能なランキング
public class RankingModel : BaseModel
{
	private const string SELECTED_EVENT_CHAPTERS_ID_PP_KEY = "UIPageRanking_event_chapters_id_pp_key";

	public RankingModel(GameModel model) : base(model)
	{
	}

	/// <summary>
	/// Returns null when nothing is stored or when the stored text does not parse as a ulong.
	/// </summary>
	public ulong? DefaultEventChapterId
	{
		get
		{
			var text = UnityEngine.PlayerPrefs.GetString(SELECTED_EVENT_CHAPTERS_ID_PP_KEY, string.Empty);
			ulong eventChaptersId;
			if (ulong.TryParse(text, out eventChaptersId))
			{
				return eventChaptersId;
			}
			return null;
		}

		set
		{
			// A null value is stored as an empty string, which fails TryParse, so the getter
			// returns null again.
			UnityEngine.PlayerPrefs.SetString(SELECTED_EVENT_CHAPTERS_ID_PP_KEY, value.ToString());
		}
	}

	public void RequestRanking(Action<Error> onFail, Action<RankingInfo> onComplete)
	{
		Model.Api.Request<RankingBody.NormalRanking>(new RankingCond(), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;

			}
			var body = response.Body;
			// A missing ranking or self_ranking section becomes a null entry rather than an error.
			var info = new RankingInfo(
				body.ranking != null ? body.ranking.total_power : null,
				body.self_ranking != null ? body.self_ranking.total_power : null,
				body.aggregated_at,
				Model.User.Player.Id()
			);
			onComplete(info);
		});
	}

	public void RequestEventRanking(ulong eventChapterID, Action<Error> onFail, Action<RankingInfo> onComplete)
	{
		// The clan request starts only after the player request succeeds, so both bodies are
		// available when the info is built.
		RequestPlayerEventRanking(eventChapterID, onFail, playerBody =>
		{
			RequestClanEventRanking(eventChapterID, onFail, clanBody =>
			{
				var eventChapter = BaseEventChaptersPeer.RetrieveByPK(eventChapterID);
				// clanId is null when the player has not joined a clan.
				var clanId = Model.Clan.IsJoin ? (ulong?)Model.Clan.MyClan.Id : null;
				// Both lists put the clan entry first and the player entry second, and RankingInfo
				// receives them in that order.
				var rankingTops = new List<RankingBody.Score[]>() { clanBody.top_ranking, playerBody.top_ranking };
				var rankingSelfs = new List<RankingBody.Score[]>() { clanBody.self_ranking, playerBody.self_ranking };
				// Value requires the chapter to have a publish end time; that time fills the slot
				// the normal ranking fills with aggregated_at.
				var info = new RankingInfo(rankingTops, rankingSelfs, (ulong)eventChapter.PublishEndsAt().Value, Model.User.Player.Id(), clanId);
				onComplete(info);
			});
		});
	}

	public void RequestClanEventRanking(ulong eventChapterID, Action<Error> onFail, Action<RankingBody.EventRanking> onComplete)
	{
		Model.Api.Request<RankingBody.EventRanking>(new EventClanRankingCond(eventChapterID), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}
			onComplete(response.Body);
		});
	}

	private void RequestPlayerEventRanking(ulong eventChapterID, Action<Error> onFail, Action<RankingBody.EventRanking> onComplete)
	{
		Model.Api.Request<RankingBody.EventRanking>(new EventPlayerRankingCond(eventChapterID), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}
			onComplete(response.Body);
		});
	}
}

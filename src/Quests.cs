/*
 * Quest master record. It maps quest_type to QuestType and resolves the basic and optional
 * incentive condition lists, never returning null for them. It checks multiplay through the
 * quest's chapter. Each instance lazily computes and keeps its ranking title and whether it has
 * stamp incentives.
 */
using System;
using System.Collections.Generic;

public class Quests : BaseQuests
{
	public enum QuestType
	{
		NoScenario = 0,
		ScenarioAndBattle = 1,
		ScenarioOnly = 2,
	}

	/// <summary>
	/// 基本報酬条件リスト
	/// </summary>
	public List<QuestIncentiveConditions> BasicQuestIncentiveConditions {
		get {
			// Replaces a null result from the peer, such as for a null category, with an empty
			// list.
			return QuestIncentiveConditionsPeer.RetrieveByIncentiveCategory(IncentiveCategory()) ?? new List<QuestIncentiveConditions>();
		}
	}

	/// <summary>
	/// オプション達成報酬条件リスト
	/// </summary>
	public List<QuestIncentiveConditions> OptionalQuestIncentiveConditions {
		get {
			// Without an optional category, an empty list is returned and no query runs.
			if (OptionalIncentiveCategory().HasValue) {
				return QuestIncentiveConditionsPeer.RetrieveByIncentiveCategory(OptionalIncentiveCategory().Value) ?? new List<QuestIncentiveConditions>();
			}
			return new List<QuestIncentiveConditions>();
		}
	}

	public Quests.QuestType GetQuestType()
	{
		// Casts the raw value without a range check, so an unknown code yields an undeclared
		// QuestType value.
		return (Quests.QuestType)quest_type;
	}

	/// <summary>
	/// マルチプレイ可能かどうかを取得
	/// </summary>
	public bool CanMultiPlay
	{
		get
		{
			return ChaptersPeer.RetrieveByPK(chapter_id).CanMultiPlay;
		}
	}

	/// <summary>
	/// ランキングのステータスタイトル（ルナティック など【）の中身）
	/// </summary>
	private string m_rankingStatusTitle;
	public string RankingStatusTitle {
		get {
			if (m_rankingStatusTitle == null)
			{
				var title = Name();
				
				// For example, with the name "Stage 【Hard】", l is 7 and r is 11, giving
				// Substring(7, 4) = "Hard".
				var l = title.IndexOf('【') + 1;
				var r = title.IndexOf('】');
				
				// A missing 【, a missing 】, or brackets in the wrong order or adjacent all give an
				// empty string.
				title = l > 0 && r != -1 && l < r ? title.Substring(l, r - l) : string.Empty;
				
				// The formatted title is stored, so the name is parsed only once per instance.
				m_rankingStatusTitle = Localization.Format("DIC_RANKING_STATUS_TITLE_FORMAT1", title);
			}
			
			return m_rankingStatusTitle;
		}
	}

	private bool? hasStampIncentive;
	/// <summary>
	/// スタンプ報酬を持つか
	/// </summary>
	public bool HasStampIncentive
	{
		get
		{
			if (!hasStampIncentive.HasValue)
			{
				var ids = QuestStampIncentivesPeer.GetPrimaryKeysByQuestId(Id());
				// Kept per instance; GetPrimaryKeysByQuestId also caches the ids in EntityCache.
				hasStampIncentive = ids != null && ids.Length > 0;
			}
			return (bool)hasStampIncentive;
		}
	}
}

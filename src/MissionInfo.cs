/*
 * Serializable record of one mission row. The constructor copies its twelve arguments, in order,
 * into the twelve matching public fields; the parameter missionID fills missionId.
 */
using UnityEngine;
using System;

/// <summary>
/// ミッションが持つデータを返すクラスの構造体
/// </summary>
[Serializable]
public class MissionInfo {

	public MissionInfo(
		ulong missionID ,
		string title ,
		bool isComplete ,
		BadgeType badgeType ,
		IncentiveType incentiveType ,
		ulong incentiveCount ,
		ulong incentiveId ,
		ulong missionType ,
		ulong missionCondition ,
		ulong conditionValue ,
		ulong achievedCount ,
		string description
	) {
		this.missionId = missionID ;
		this.title = title ;
		this.isComplete = isComplete ;
		this.badgeType = badgeType ;
		this.incentiveType = incentiveType ;
		this.incentiveCount = incentiveCount ;
		this.incentiveId = incentiveId ;
		// missionType and missionCondition are raw ulong codes rather than enums.
		this.missionType = missionType ;
		this.missionCondition = missionCondition ;
		this.conditionValue= conditionValue ;
		// achievedCount and conditionValue are stored unchanged, with no clamping, so
		// achievedCount can exceed conditionValue.
		this.achievedCount = achievedCount ;
		this.description = description ;
	}

	// ミッション番号
	public ulong		missionId;

	// タイトル
	public string		title;

	// 終了フラグ
	public bool			isComplete;

	// バッチタイプ
	public BadgeType	badgeType;

	// 報酬（インセンティブ）タイプ
	public IncentiveType incentiveType ;

	// 報酬（インセンティブ）数
	public ulong		incentiveCount;

	// 報酬（インセンティブ）ID
	public ulong		incentiveId ;

	// ミッションタイプ
	public ulong 		missionType ;

	// ミッション条件タイプ
	public ulong		missionCondition ;

	// 到達条件
	public ulong		conditionValue ;

	// 達成数
	public ulong		achievedCount ;

	// 説明文
	public string		description ;
}

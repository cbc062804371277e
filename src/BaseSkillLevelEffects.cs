using System;
using UnityEngine;

/// <summary>
/// スキルレベル別効果データクラス
/// </summary>
public class BaseSkillLevelEffects : IEntityBase
{
	/// <summary>
	/// isInDB chooses insert or update, isModified marks unsaved setter changes, and isDeleted
	/// blocks Save and a second Delete.
	/// </summary>
	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;

	protected bool isAlreadyInSave = false;

	/// <summary>
	/// ID
	/// </summary>
	protected ulong id;
	/// <summary>
	/// スキルID
	/// </summary>
	protected ulong skill_id;
	/// <summary>
	/// レベル
	/// </summary>
	protected ulong level;
	/// <summary>
	/// スキル効果ID
	/// </summary>
	protected ulong? skill_effect_id;
	/// <summary>
	/// メイン効果か（そのカード、ユニットにIndexが最も低いスキルの効能があてはまらない場合のみ使用）
	/// </summary>
	protected bool is_main_effect;
	/// <summary>
	/// 累積ヘイト
	/// </summary>
	protected ulong cumulative_hate;
	/// <summary>
	/// 揮発ヘイト
	/// </summary>
	protected ulong volatile_hate;
	/// <summary>
	/// 効果値
	/// </summary>
	protected ulong effect_value;
	/// <summary>
	/// 継続ターン数（1ゲームターンのみの時は０）
	/// </summary>
	protected ulong duration;
	/// <summary>
	/// 作成日時
	/// </summary>
	protected long created_at;
	/// <summary>
	/// 更新日時
	/// </summary>
	protected long updated_at;
	public BaseSkillLevelEffects() {}

	/// <summary>
	/// ID
	/// </summary>
	public ulong Id() { return id; }
	/// <summary>
	/// スキルID
	/// </summary>
	public ulong SkillId() { return skill_id; }
	/// <summary>
	/// レベル
	/// </summary>
	public ulong Level() { return level; }
	/// <summary>
	/// スキル効果ID
	/// </summary>
	public ulong? SkillEffectId() { return skill_effect_id; }
	/// <summary>
	/// メイン効果か（そのカード、ユニットにIndexが最も低いスキルの効能があてはまらない場合のみ使用）
	/// </summary>
	public bool IsMainEffect() { return is_main_effect; }
	/// <summary>
	/// 累積ヘイト
	/// </summary>
	public ulong CumulativeHate() { return cumulative_hate; }
	/// <summary>
	/// 揮発ヘイト
	/// </summary>
	public ulong VolatileHate() { return volatile_hate; }
	/// <summary>
	/// 効果値
	/// </summary>
	public ulong EffectValue() { return effect_value; }
	/// <summary>
	/// 継続ターン数（1ゲームターンのみの時は０）
	/// </summary>
	public ulong Duration() { return duration; }
	/// <summary>
	/// 作成日時
	/// </summary>
	public long CreatedAt() { return created_at; }
	/// <summary>
	/// 作成日時(DateTime型)
	/// </summary>
	public DateTime CreatedAtDateTime() {
		// created_at holds milliseconds since the Unix epoch in UTC. For example, 86400000 gives
		// 1970-01-02 00:00:00 UTC.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (created_at);
	}
	/// <summary>
	/// 更新日時
	/// </summary>
	public long UpdatedAt() { return updated_at; }
	/// <summary>
	/// 更新日時(DateTime型)
	/// </summary>
	public DateTime UpdatedAtDateTime() {
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (updated_at);
	}

	/// <summary>
	/// ID
	/// </summary>
	public void SetId(ulong v) { if (id != v) isModified = true; id = v; }
	/// <summary>
	/// スキルID
	/// </summary>
	public void SetSkillId(ulong v) { if (skill_id != v) isModified = true; skill_id = v; }
	/// <summary>
	/// レベル
	/// </summary>
	public void SetLevel(ulong v) { if (level != v) isModified = true; level = v; }
	/// <summary>
	/// スキル効果ID
	/// </summary>
	public void SetSkillEffectId(ulong? v) { if (skill_effect_id != v) isModified = true; skill_effect_id = v; }
	/// <summary>
	/// メイン効果か（そのカード、ユニットにIndexが最も低いスキルの効能があてはまらない場合のみ使用）
	/// </summary>
	public void SetIsMainEffect(bool v) { if (is_main_effect != v) isModified = true; is_main_effect = v; }
	/// <summary>
	/// 累積ヘイト
	/// </summary>
	public void SetCumulativeHate(ulong v) { if (cumulative_hate != v) isModified = true; cumulative_hate = v; }
	/// <summary>
	/// 揮発ヘイト
	/// </summary>
	public void SetVolatileHate(ulong v) { if (volatile_hate != v) isModified = true; volatile_hate = v; }
	/// <summary>
	/// 効果値
	/// </summary>
	public void SetEffectValue(ulong v) { if (effect_value != v) isModified = true; effect_value = v; }
	/// <summary>
	/// 継続ターン数（1ゲームターンのみの時は０）
	/// </summary>
	public void SetDuration(ulong v) { if (duration != v) isModified = true; duration = v; }
	/// <summary>
	/// 作成日時
	/// </summary>
	public void SetCreatedAt(long v) { if (created_at != v) isModified = true; created_at = v; }

	/// <summary>
	/// 作成日時(DateTime型)
	/// </summary>
	public void SetCreatedAt(DateTime v) {
		// A Local v is converted to UTC before the epoch is subtracted. The cast drops fractional
		// milliseconds: 1.9 ms is stored as 1.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt ((long)span.TotalMilliseconds);
	}

	/// <summary>
	/// 更新日時
	/// </summary>
	public void SetUpdatedAt(long v) { if (updated_at != v) isModified = true; updated_at = v; }

	/// <summary>
	/// 更新日時(DateTime型)
	/// </summary>
	public void SetUpdatedAt(DateTime v) {
		// This follows the same rule as SetCreatedAt: a Local v is converted to UTC and fractions
		// of a millisecond are dropped.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt ((long)span.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw new Exception("This object has already been deleted.");
		}

		bool shouldCloseConnection = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		try {
			BaseSkillLevelEffectsPeer.DoDelete (this, con);
			// The object is marked deleted before Commit. A second Delete throws, and Save refuses
			// it from then on.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<SkillLevelEffects>(id);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack();

			if(shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if(shouldCloseConnection) {
			con.Close ();
		}

	}

	public void Replace(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		// This flag guards against re-entry. If Replace or DoSave is already running on this
		// object, a second call does nothing and returns without error.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;

			con.BeginTransaction ();
			try {
				BaseSkillLevelEffectsPeer.DoUpsert (this, con);
				
				con.Commit ();
			} catch (Exception e) {
				isAlreadyInSave = false;
				con.RollBack ();
				
				if (shouldCloseConnection) {
					con.Close (true);
				}
				throw e;
			}

			// After the upsert the row exists, so the next Save updates instead of inserting.
			// Replace also clears isDeleted, so a deleted object can be written again this way,
			// unlike with Save.
			isInDB = true;
			isDeleted = false;
			isModified = false;

			isAlreadyInSave = false;
		}

		// The connection is closed even when the guarded block was skipped, because this call
		// opened it.
		if(shouldCloseConnection) {
			con.Close ();
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		// A deleted object cannot go back through Save. Replace is the path that rewrites it.
		if (isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool shouldCloseConnection = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction ();
		try {
			DoSave (con);
			con.Commit ();
		} catch (Exception e) {
			isAlreadyInSave = false;
			con.RollBack ();
			isInDB = wasInDB;
			isModified = wasModified;
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		// This uses the same re-entry guard as Replace. A nested save of the same object is
		// skipped rather than writing the row twice.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			// A stored row is written only when a setter has changed a value. An unstored object
			// is always inserted, even with no changes.
			if (isInDB) {
				if (isModified) {
					BaseSkillLevelEffectsPeer.DoUpdate (this, con);
				}
			} else {
				BaseSkillLevelEffectsPeer.DoInsert (this, con);
				isInDB = true;
			}

			// This flag is cleared on both branches, so a later Save on an unchanged, stored
			// object issues no SQL.
			isModified = false;

			isAlreadyInSave = false;
		}
	}

	/// <summary>
	/// データベースから取得したデータをセットする
	/// </summary>
	/// <param name="qr">QR.</param>
	public void Hydrate (SQLiteQuery qr)
	{
		// Signed values are cast to ulong, so a negative stored value would wrap to a very large
		// number.
		id = (ulong)qr.GetLongInteger ("id");
		skill_id = (ulong)qr.GetLongInteger ("skill_id");
		level = (ulong)qr.GetLongInteger ("level");
		// A NULL column stays null here rather than becoming 0.
		skill_effect_id = (ulong?)qr.GetNullableLongInteger ("skill_effect_id");
		// Any nonzero stored integer reads as true, not only 1.
		is_main_effect = qr.GetInteger ("is_main_effect") == 0 ? false : true;
		cumulative_hate = (ulong)qr.GetLongInteger ("cumulative_hate");
		volatile_hate = (ulong)qr.GetLongInteger ("volatile_hate");
		effect_value = (ulong)qr.GetLongInteger ("effect_value");
		duration = (ulong)qr.GetLongInteger ("duration");
		created_at = (long)qr.GetLongInteger ("created_at");
		updated_at = (long)qr.GetLongInteger ("updated_at");

		// Hydrated objects count as already stored and unchanged. Saving one right after loading
		// does nothing until a setter assigns a different value.
		isInDB = true;
		isModified = false;
	}

	public override string ToString()
	{
		return
			string.Format("id: {0}, skill_id: {1}, level: {2}, skill_effect_id: {3}, is_main_effect: {4}, cumulative_hate: {5}, volatile_hate: {6}, effect_value: {7}, duration: {8}, created_at: {9}, updated_at: {10}",
				id,
				skill_id,
				level,
				skill_effect_id,
				is_main_effect,
				cumulative_hate,
				volatile_hate,
				effect_value,
				duration,
				created_at,
				updated_at);
	}
}

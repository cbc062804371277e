/*
 * Static data access for the equipments table that returns Equipments instances. Reads by primary
 * key check EntityCache first, query SQLite only for misses, and cache what they load, while the
 * WithoutCache methods always query. Writes bind all 24 columns from BaseEquipments accessors in
 * the table's column order, each inside its own BeginTransaction and Commit, and roll back and
 * rethrow on failure. Methods that query take a connection from DataBaseManager when none is
 * passed and close only that one. None of the write methods update EntityCache.
 */
using System;
using System.Collections.Generic;

public class BaseEquipmentsPeer : EntityPeerBase<Equipments>
{

	/// <summary>
	/// A cache hit returns without touching the database. A missing row is not cached, so every
	/// lookup of an absent id queries again.
	/// </summary>
	public static Equipments RetrieveByPK(ulong pk , SQLiteConnection con = null)
	{
		Equipments ret = EntityCache.EntityForKey<Equipments>(pk);
		if (null == ret) {
			ret = RetrieveByPKWithoutCache(pk, con);
			if(null != ret) {
				EntityCache.SetEntityForKey<Equipments> (ret, pk);
			}
		}
		return ret;
	}

	public static Equipments RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		Equipments ret = null;
		// The key is bound as a parameter rather than written into the SQL text.
		const string sql = "SELECT * FROM equipments WHERE id = ? LIMIT 1 ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		qr.Bind(pk);
		ret = Fetch(qr);
		qr.Release();
		if (isNew) {
			con.Close(false);
		}
		return ret;
	}

	/// <summary>
	/// Result order: cached hits come first in input order, followed by loaded rows in the order
	/// the query returns them. With pks {3,1,2} and only 1 cached, the result starts with 1. Ids
	/// with no row are left out without error. A duplicate id that is cached appears once per
	/// occurrence.
	/// </summary>
	public static List<Equipments> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (null == pks || pks.Length <= 0) {
			return new List<Equipments>();
		}
		List<Equipments> ret = new List<Equipments> ();
		List<ulong> idstmp = new List<ulong> ();
		for (int i = 0; i < pks.Length; i++) {
			Equipments tmp = EntityCache.EntityForKey<Equipments>(pks[i]);
			if (null != tmp) {
				ret.Add (tmp);
			} else {
				idstmp.Add (pks [i]);
			}
		}

		// When every id was cached, idstmp is empty and the call below returns an empty list
		// without running a query.
		List<Equipments> tmps = RetrieveByPKsWithoutCache (idstmp.ToArray (), con);
		ret.AddRange (tmps);

		foreach (var e in tmps) {
			// Keys the cache by each loaded row's own Id, so a later RetrieveByPK for that id is a
			// hit.
			EntityCache.SetEntityForKey<Equipments> (e, e.Id ());	
		}
		return ret;
	}

	public static List<Equipments> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (null == pks || pks.Length <= 0) {
			return new List<Equipments>();
		}
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		// The ids are written into the SQL text as decimal digits rather than bound, so a long
		// array gives one long IN list. The IN query has no ORDER BY.
		string[] strValues = Array.ConvertAll(pks, new Converter<ulong, string>(i => i.ToString()));
		string strsql = "SELECT * FROM equipments WHERE id IN (" + string.Join(",", strValues) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, strsql);	
		List<Equipments> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isNew) {
			con.Close(false);
		}
		return ret;
	}

	/// <summary>
	/// The id list is cached under RETRIEVE_ALL_CACHE_KEY after the first call. Rows inserted
	/// later are not reflected until that cache entry is cleared.
	/// </summary>
	public static List<Equipments> RetrieveAll(SQLiteConnection con = null)
	{
		// The id list is cached separately from the entities. Entities evicted from the cache are
		// reloaded through RetrieveByPKs.
		ulong[] idArr = EntityCache.PrimaryKeyArrayForKey<Equipments> (RETRIEVE_ALL_CACHE_KEY);
		if (null == idArr) {
			bool isNew = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isNew = true;
			}
			List<ulong> ids = new List<ulong> ();
			const string sql = "SELECT id FROM equipments ;";
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			while (qr.Step ()) {	
				ids.Add ((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release ();
			qr = null;
			idArr = ids.ToArray ();
			EntityCache.SetPrimaryKeyArrayForKey<Equipments> (idArr, RETRIEVE_ALL_CACHE_KEY);
			if (isNew) {
				con.Close (false);
				// Nulled after closing so that RetrieveByPKs opens a fresh connection for any
				// cache misses.
				con = null;
			}
		}
		List<Equipments> ret = RetrieveByPKs (idArr, con);
		// Sorted by id because RetrieveByPKs puts cached hits first and does not keep id order.
		// This matches the ORDER BY of RetrieveAllWithoutCache.
		ret.Sort(delegate(Equipments a, Equipments b) {
			return a.Id().CompareTo(b.Id());
		}
		);
		return ret;
	}

	public static List<Equipments> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}	
		// The ORDER BY gives ascending id order without the sort RetrieveAll needs. Results are
		// not stored in the cache.
		const string sql = "SELECT * FROM equipments ORDER BY id ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<Equipments> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isNew) {
			con.Close(false);
		}
		return ret;
	}

	//Insert an object into the database
	public static void DoInsert(BaseEquipments obj, SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		   				// The 24 placeholders are filled by position, so the Bind calls below must
		   				// follow this column list exactly.
		   				const string sql = @"INSERT INTO equipments (id, name, description, rarity, equipment_type, category, gender, animation_type, attack_skill_id, active_skill1_id, active_skill2_id, passive_skill1_id, passive_skill2_id, attack_skill_max_level, active_skill1_max_level, active_skill2_max_level, passive_skill1_max_level, passive_skill2_max_level, evolution_equipment_id, evolution_type_id, material_exp, material_gold, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
		try {
			SQLiteQuery qr = new SQLiteQuery (con, sql);

			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Category());
			qr.Bind(obj.Gender());
			qr.Bind(obj.AnimationType());
			qr.Bind(obj.AttackSkillId());
			qr.Bind(obj.ActiveSkill1Id());
			qr.Bind(obj.ActiveSkill2Id());
			qr.Bind(obj.PassiveSkill1Id());
			qr.Bind(obj.PassiveSkill2Id());
			qr.Bind(obj.AttackSkillMaxLevel());
			qr.Bind(obj.ActiveSkill1MaxLevel());
			qr.Bind(obj.ActiveSkill2MaxLevel());
			qr.Bind(obj.PassiveSkill1MaxLevel());
			qr.Bind(obj.PassiveSkill2MaxLevel());
			qr.Bind(obj.EvolutionEquipmentId());
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.MaterialExp());
			qr.Bind(obj.MaterialGold());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			// A single Step executes the INSERT, since it returns no rows.
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew) {
			con.Close (false);
		}
	}

	//Update an object into the database
	public static void DoUpdate(BaseEquipments obj, SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		// id is the last placeholder, in the WHERE clause, which is why obj.Id() is bound last
		// below.
		const string sql = @"UPDATE equipments SET name = ?, description = ?, rarity = ?, equipment_type = ?, category = ?, gender = ?, animation_type = ?, attack_skill_id = ?, active_skill1_id = ?, active_skill2_id = ?, passive_skill1_id = ?, passive_skill2_id = ?, attack_skill_max_level = ?, active_skill1_max_level = ?, active_skill2_max_level = ?, passive_skill1_max_level = ?, passive_skill2_max_level = ?, evolution_equipment_id = ?, evolution_type_id = ?, material_exp = ?, material_gold = ?, created_at = ?, updated_at = ? WHERE id = ?";

		try {

			SQLiteQuery qr = new SQLiteQuery (con, sql);
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Category());
			qr.Bind(obj.Gender());
			qr.Bind(obj.AnimationType());
			qr.Bind(obj.AttackSkillId());
			qr.Bind(obj.ActiveSkill1Id());
			qr.Bind(obj.ActiveSkill2Id());
			qr.Bind(obj.PassiveSkill1Id());
			qr.Bind(obj.PassiveSkill2Id());
			qr.Bind(obj.AttackSkillMaxLevel());
			qr.Bind(obj.ActiveSkill1MaxLevel());
			qr.Bind(obj.ActiveSkill2MaxLevel());
			qr.Bind(obj.PassiveSkill1MaxLevel());
			qr.Bind(obj.PassiveSkill2MaxLevel());
			qr.Bind(obj.EvolutionEquipmentId());
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.MaterialExp());
			qr.Bind(obj.MaterialGold());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// If no row has this id, the UPDATE matches nothing and no exception comes from this
			// statement.
			qr.Bind(obj.Id());

			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew) {
			con.Close (false);
		}
	}

	//Upsert an object into the database
	public static void DoUpsert(BaseEquipments obj, SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		// In SQLite, INSERT OR REPLACE deletes any row that conflicts on a unique key before
		// inserting, so all columns are rewritten.
		const string sql = @"INSERT OR REPLACE INTO equipments (id, name, description, rarity, equipment_type, category, gender, animation_type, attack_skill_id, active_skill1_id, active_skill2_id, passive_skill1_id, passive_skill2_id, attack_skill_max_level, active_skill1_max_level, active_skill2_max_level, passive_skill1_max_level, passive_skill2_max_level, evolution_equipment_id, evolution_type_id, material_exp, material_gold, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
		try {

			SQLiteQuery qr = new SQLiteQuery (con, sql);

			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Category());
			qr.Bind(obj.Gender());
			qr.Bind(obj.AnimationType());
			qr.Bind(obj.AttackSkillId());
			qr.Bind(obj.ActiveSkill1Id());
			qr.Bind(obj.ActiveSkill2Id());
			qr.Bind(obj.PassiveSkill1Id());
			qr.Bind(obj.PassiveSkill2Id());
			qr.Bind(obj.AttackSkillMaxLevel());
			qr.Bind(obj.ActiveSkill1MaxLevel());
			qr.Bind(obj.ActiveSkill2MaxLevel());
			qr.Bind(obj.PassiveSkill1MaxLevel());
			qr.Bind(obj.PassiveSkill2MaxLevel());
			qr.Bind(obj.EvolutionEquipmentId());
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.MaterialExp());
			qr.Bind(obj.MaterialGold());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew) {
			con.Close (false);
		}
	}

	/// <summary>
	/// Writes every object in one transaction, so a failure on any object rolls back the whole
	/// batch. An empty or null array returns before a connection is opened.
	/// </summary>
	public static void DoUpsert (BaseEquipments[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		if (null == objs || objs.Length <= 0) {
			return;
		}
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		try {
			// Each object is written as an explicit delete by id followed by a plain insert, which
			// together replace any existing row.
			const string strDel = "DELETE FROM equipments WHERE id = ?";
			SQLiteQuery deleter = new SQLiteQuery (con, strDel);
			const string sql = @"INSERT INTO equipments (id, name, description, rarity, equipment_type, category, gender, animation_type, attack_skill_id, active_skill1_id, active_skill2_id, passive_skill1_id, passive_skill2_id, attack_skill_max_level, active_skill1_max_level, active_skill2_max_level, passive_skill1_max_level, passive_skill2_max_level, evolution_equipment_id, evolution_type_id, material_exp, material_gold, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			// Both statements are prepared once and reused. Reset and ClearBindings between
			// objects let the next object's values bind from the first placeholder again.
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			for (int i = 0; i < objs.Length; i++) {
				BaseEquipments obj = objs [i];
				deleter.Bind(obj.Id());
				deleter.Step();
				deleter.Reset();
				deleter.ClearBindings();
				qr.Bind(obj.Id());
				qr.Bind(obj.Name());
				qr.Bind(obj.Description());
				qr.Bind(obj.Rarity());
				qr.Bind(obj.EquipmentType());
				qr.Bind(obj.Category());
				qr.Bind(obj.Gender());
				qr.Bind(obj.AnimationType());
				qr.Bind(obj.AttackSkillId());
				qr.Bind(obj.ActiveSkill1Id());
				qr.Bind(obj.ActiveSkill2Id());
				qr.Bind(obj.PassiveSkill1Id());
				qr.Bind(obj.PassiveSkill2Id());
				qr.Bind(obj.AttackSkillMaxLevel());
				qr.Bind(obj.ActiveSkill1MaxLevel());
				qr.Bind(obj.ActiveSkill2MaxLevel());
				qr.Bind(obj.PassiveSkill1MaxLevel());
				qr.Bind(obj.PassiveSkill2MaxLevel());
				qr.Bind(obj.EvolutionEquipmentId());
				qr.Bind(obj.EvolutionTypeId());
				qr.Bind(obj.MaterialExp());
				qr.Bind(obj.MaterialGold());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();
				if( null != progless)
				{
					// Called once after each object is written, so a successful run calls it
					// objs.Length times. It is called before the commit, so progress can be
					// reported for a batch that is later rolled back.
					progless();
				}
			}

			deleter.Release ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew) {
			con.Close (false);
		}
	}

	//Delete an object from the database
	public static void DoDelete(BaseEquipments obj, SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		const string sql = "DELETE FROM equipments WHERE id = ?";
		try {
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew)
			con.Close (false);
	}

	//Delete all data from the database
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isNew = false;
		if (con == null) {
			con = 	DataBaseManager.Instance.GetConnection();
			isNew = true;
		}
		con.BeginTransaction ();
		const string sql = "DELETE FROM equipments";
		try {
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if(isNew)
				con.Close(true);
			throw e;
		}
		if (isNew) {
			con.Close (false);
		}
	}
}

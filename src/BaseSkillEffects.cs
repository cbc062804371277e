/*
 * Holds one skill effects record in memory with flags for its stored, changed and deleted state,
 * while the SQL work is done by BaseSkillEffectsPeer. Setters set isModified only on a real
 * change; Save calls DoSave, which chooses DoInsert, DoUpdate or no write from isInDB and
 * isModified. Replace upserts the row regardless of state, and Delete removes it and evicts the
 * cached SkillEffects. Hydrate reads a query row column by column and marks the object as stored
 * and unchanged. When no connection is passed, each persistence method opens one and closes it
 * before returning.
 */
using System;

public class BaseSkillEffects : IEntityBase

{

    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// Set while DoSave or Replace runs, so a nested save of this same object does nothing.
    /// </summary>
    protected bool isAlreadyInSave;
    protected ulong id;
    protected ulong effect_type;
    protected ulong target_type;
    protected ulong element;
    protected ulong effect_animation_id;
    protected ulong effect_count;
    /// <summary>
    /// Both rates are signed, unlike the other numeric fields, so they can hold negative values,
    /// and Hydrate reads them without a cast.
    /// </summary>
    protected long additional_critical_rate;
    protected long additional_dexterity_rate;
    protected long created_at;
    protected long updated_at;

    

    public BaseSkillEffects ()
    {

    }
    public ulong Id()
    {
        return id;
    }


    public ulong EffectType()
    {
        return effect_type;
    }


    public ulong TargetType()
    {
        return target_type;
    }


    public ulong Element()
    {
        return element;
    }


    public ulong EffectAnimationId()
    {
        return effect_animation_id;
    }


    public ulong EffectCount()
    {
        return effect_count;
    }


    public long AdditionalCriticalRate()
    {
        return additional_critical_rate;
    }


    public long AdditionalDexterityRate()
    {
        return additional_dexterity_rate;
    }


    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // created_at counts milliseconds from 1970-01-01 UTC; e.g. 1500 gives 00:00:01.5 on that
        // day.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }



    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }


    public void SetId(ulong v)
    {
        // Only a real change sets isModified, so setting the same value keeps an unchanged object
        // out of the next UPDATE.
        if (id != v)
        {
            isModified = true;
        }

        id = v;
    }



    public void SetEffectType(ulong v)
    {
        if (effect_type != v)
        {
            isModified = true;
        }

        effect_type = v;
    }



    public void SetTargetType(ulong v)
    {
        if (target_type != v)
        {
            isModified = true;
        }

        target_type = v;
    }



    public void SetElement(ulong v)
    {
        if (element != v)
        {
            isModified = true;
        }

        element = v;
    }



    public void SetEffectAnimationId(ulong v)
    {
        if (effect_animation_id != v)
        {
            isModified = true;
        }

        effect_animation_id = v;
    }



    public void SetEffectCount(ulong v)
    {
        if (effect_count != v)
        {
            isModified = true;
        }

        effect_count = v;
    }



    public void SetAdditionalCriticalRate(long v)
    {
        if (additional_critical_rate != v)
        {
            isModified = true;
        }

        additional_critical_rate = v;
    }



    public void SetAdditionalDexterityRate(long v)
    {
        if (additional_dexterity_rate != v)
        {
            isModified = true;
        }

        additional_dexterity_rate = v;
    }



    public void SetCreatedAt(long v)
    {
        if (created_at != v)
        {
            isModified = true;
        }

        created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A local-time argument is converted to UTC before the subtraction.
        var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1);
        // Unspecified and Utc kinds are both treated as UTC; e.g. 1970-01-01 00:01:00 gives 60000.
        // The cast truncates any fraction of a millisecond.
        SetCreatedAt((long)ts.TotalMilliseconds);
    }
    public void SetUpdatedAt(long v)
    {
        if (updated_at != v)
        {
            isModified = true;
        }

        updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1);
        // Same conversion as SetCreatedAt(DateTime), routed through SetUpdatedAt so isModified
        // follows only a real change.
        SetUpdatedAt((long)ts.TotalMilliseconds);
    }




    /*
     * This method deletes the object from the database.
     */
    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete throws here; only Replace clears isDeleted.
        if (isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            BaseSkillEffectsPeer.DoDelete(this, con);
            isDeleted = true;
            // Evicts the cached SkillEffects for this id so the cache no longer returns this
            // object under its id.
            EntityCache.RemoveEntityForKey<SkillEffects>(id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
            con.Close(false);
        }
    }



    /*
     * This method replaces an existing object into the database.
     */
    public void Replace(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // When a save of this object is already in progress, nothing is written, though a
        // connection opened above is still closed.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseSkillEffectsPeer.DoUpsert(this, con);
                
                con.Commit();
            }
            catch (Exception e)
            {
                con.RollBack();
                // Cleared on failure so a later Replace or Save is not skipped by the guard.
                isAlreadyInSave = false;
                if (doClose)
                {
                    con.Close(true);
                }
                throw e;
            }
            // Flags change only after a successful commit; isDeleted is cleared, so Replace brings
            // a deleted object back into use.
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }
        if (doClose)
        {
            con.Close(false);
        }
    }


    /*
     * This method insert or updates the object into the databse.
     */
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted)
        {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // Snapshot restored in the catch so a failed write leaves the flags as they were and a
        // retry repeats it.
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            isInDB = wasInDB;
            isModified = wasModified;
            // DoSave has no finally of its own, so this reset is what lets a later Save run after
            // a failed insert or update.
            isAlreadyInSave = false;
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }

        if (doClose)
        {
            con.Close(false);
        }
    }


    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            // Not stored leads to DoInsert, stored and changed leads to DoUpdate, and stored and
            // unchanged sends nothing.
            if (isInDB)
            {
                if (isModified)
                {
                    BaseSkillEffectsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseSkillEffectsPeer.DoInsert(this, con);
                
                isInDB = true;
            }
            // Reached on every normal path, including the no-write case, so a clean object stays
            // clean.
            isModified = false;
            isAlreadyInSave = false;
        }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        // Each column is read as long and cast to ulong, except the two rates, which stay signed.
        id = (ulong)qr.GetLongInteger("id");
        effect_type = (ulong)qr.GetLongInteger("effect_type");
        target_type = (ulong)qr.GetLongInteger("target_type");
        element = (ulong)qr.GetLongInteger("element");
        effect_animation_id = (ulong)qr.GetLongInteger("effect_animation_id");
        effect_count = (ulong)qr.GetLongInteger("effect_count");
        additional_critical_rate = qr.GetLongInteger("additional_critical_rate");
        additional_dexterity_rate = qr.GetLongInteger("additional_dexterity_rate");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        // Marks the object as stored and unchanged so a following Save writes nothing until a
        // setter changes a value.
        isInDB = true;
        isModified = false;
    }


    public override string ToString()
    {
        return string.Format("id: {0}, effect_type: {1}, target_type: {2}, element: {3}, effect_animation_id: {4}, effect_count: {5}, additional_critical_rate: {6}, additional_dexterity_rate: {7}, created_at: {8}, updated_at: {9}", 
                             id, effect_type, target_type, element, effect_animation_id, effect_count, additional_critical_rate, additional_dexterity_rate, created_at, updated_at);
    }
}

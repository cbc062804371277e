/*
 * Declares the callback contracts for back-key handling, page events, cell setup, database
 * entities and recycled tables. Also declares a bool-returning delegate that is handed the
 * page-change action.
 */
using System;
using UnityEngine;

public delegate bool ChangePageAction(Action change);

public interface IBackKeyEventReceiver
{
    bool OnBackKeyPressed();
}

public interface ICellSetup<T>
{
    void Setup(T setting);
}

public interface IEntityBase
{
    /// <summary>
    /// If con is left out, null is passed.
    /// </summary>
    void Save(SQLiteConnection con = null);
    void Replace(SQLiteConnection con = null);
    void Delete(SQLiteConnection con = null);
    void Hydrate(SQLiteQuery qr);
}

public interface IPageEvent
{
}

public interface IPageEventReceiver
{
    bool OnReceivedEvents(IPageEvent pageEvent);
}

public interface IUIRecycleTableDelegate
{
    int RecycleTableNumberOfRows(UIRecycleTable table);
    void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index);
}

public interface IUpdatableEntity
{
    ulong Id();
    long UpdatedAt();
}

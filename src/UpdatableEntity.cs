/*
 * Merges entities into a list by Id, keeping the copy with the later UpdatedAt.
 */
using System;
using System.Collections.Generic;
using Sqlite3DatabaseHandle = System.IntPtr;

public static class UpdatableEntity {

    public static void AddOrUpdate<T>(T item, List<T> target)
        where T : IUpdatableEntity {
        if (item == null) { return; }

        T entity = target.Find(e => e.Id() == item.Id());
        // Ties replace. With a stored UpdatedAt of 100, an item at 100 replaces it and one at 90
        // is ignored; the replacement moves to the end of the list.
        if (entity == null || item.UpdatedAt() >= entity.UpdatedAt()) {
            target.Remove(entity);
            target.Add(item);
        }
        else {
        }
    }

    public static void AddOrUpdate<T>(T[] items, List<T> target)
    where T : IUpdatableEntity {
        if (items == null || items.Length <= 0) { return; }
        
        foreach (var item in items) {
            AddOrUpdate<T>(item, target);
        }
    }
}

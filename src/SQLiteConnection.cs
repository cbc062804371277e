/*
 * Adds nested transactions to SQLiteDB with a depth counter: only the outermost BeginTransaction,
 * Commit and RollBack send SQL, while an inner rollback marks the whole transaction uncommitable.
 * Close unwinds open levels and then returns the connection to the pool unless forced.
 */
using UnityEngine;
using System;
using Sqlite3DatabaseHandle = System.IntPtr;
using NativeColumnType = System.Int32;

public class SQLiteConnection : SQLiteDB, IDisposable {
    public int NestedTransactionCount { get; private set; }

	public bool IsInTransaction {
		get { return NestedTransactionCount > 0; }
	}

	public bool IsCommitable {
		get { return IsInTransaction && !IsUncommitable; }
	}

	public void BeginTransaction() {
		if (NestedTransactionCount == 0) {
			var query = new SQLiteQuery (this, "BEGIN IMMEDIATE");
            query.Step ();
			query.Release ();
			IsUncommitable = false;
		}

		NestedTransactionCount++;
	}

	public bool Commit() {
		if (NestedTransactionCount > 0) {
			if (NestedTransactionCount == 1) {
				if (IsUncommitable) {
					// The count is not decremented before this throw, so the caller must still
					// RollBack. Example: Begin, Begin, RollBack, Commit throws at depth 1.
					throw new Exception ("Cannot commit because a nested transaction was rolled back");
				}

				var query = new SQLiteQuery (this, "END");
                query.Step ();
				query.Release ();
			}

			NestedTransactionCount--;
			return true;
		}

		// Returns false when no transaction is open.
		return false;
	}

	public bool RollBack() {
		if (NestedTransactionCount > 0) {
			if (NestedTransactionCount == 1) {
				var query = new SQLiteQuery (this, "ROLLBACK");
                query.Step ();
				query.Release ();
			}
			else {
				IsUncommitable = true;
			}

			NestedTransactionCount--;
			return true;
		}

		return false;
	}

    public void Close(bool force = false) {
		// close all remaining nested transactions
		while (IsInTransaction) {
			RollBack ();
		}

        ReleaseAllQueries();

        if (force) {
            base.Close ();
        }
        else {
            DataBaseManager.Instance.AddConnectionToPool(this);
        }
	}

	private bool IsUncommitable { get; set; }

    public void Dispose() {
		Dispose (true);
	}

	/// <summary>
	/// Dispose closes without force, so the connection goes back to the pool rather than being
	/// closed natively.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
		Close ();
	}
}

/*
 * Checks the database layer on a fresh temporary data folder: a keyed stylish.db built from the
 * shipped schema, its copy to the editable path on the first connection, the connection pool,
 * nested transactions, the peers' upsert, insert and delete, and the entity cache in front of
 * them. The engine paths, the database manager and the entity cache are static, so every test must
 * start with FreshDataFolder.
 */
using System;
using System.IO;
using System.Linq;
using SQLiteKit.StandIn;
using UnityEngine.StandIn;
using Xunit;

public class DatabaseTests
{
	/// <summary>A new data folder whose streaming assets hold a keyed stylish.db made from the schema, and no editable copy yet.</summary>
	static void FreshDataFolder ()
	{
		// A new temporary root per call keeps the original database of one test away from
		// another's.
		Engine.Reset ();
		Engine.SetPaths (Path.Combine (Path.GetTempPath (), "dbtest-" + Guid.NewGuid ().ToString ("N")));
		// The original is created with SQLiteConf.CryptoKey, which is why its bytes lack the plain
		// SQLite header checked below.
		SQLiteKitHost.CreateDatabase (SQLiteConf.OriginalFilePath,
			File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "StreamingAssets", "schema.sql")), SQLiteConf.CryptoKey);
		// A reset manager and an emptied entity cache keep pooled connections and cached rows of
		// an earlier test from answering here.
		DataBaseManager.Reset ();
		EntityCache.RemoveAllEntity ();
		// SQLiteConf fixes the editable folder at its first use, so the copy of an earlier test may be there.
		if (File.Exists (SQLiteConf.EditableFilePath))
			File.Delete (SQLiteConf.EditableFilePath);
	}

	static Chapters Chapter (ulong id, ulong? worldId, string name)
	{
		var c = new Chapters ();
		c.SetId (id); c.SetWorldId (worldId); c.SetName (name); c.SetBgm (7);
		return c;
	}

	static Gachas Gacha (ulong id, Gachas.Types.PlayableType type)
	{
		var g = new Gachas ();
		g.SetId (id); g.SetPlayableType ((ulong)type); g.SetIsDisplayBanner (true); g.SetPlayableCount (null);
		return g;
	}

	[Fact]
	public void MasterDataUpsertInOneTransactionIsReadBackByPeers ()
	{
		FreshDataFolder ();
		var con = DataBaseManager.Instance.GetConnection ();
		con.BeginTransaction ();
		int progress = 0;
		// The progress callback runs once per row, so three chapters give progress 3.
		BaseChaptersPeer.DoUpsert (new[] { Chapter (3, 1, "c"), Chapter (1, 1, "a"), Chapter (2, 2, null) }, con, () => progress++);
		// Upserting id 1 again replaces its row: the name becomes a2, and there is still one row
		// per id.
		BaseChaptersPeer.DoUpsert (new[] { Chapter (1, 1, "a2") }, con);
		BaseGachasPeer.DoUpsert (new[] { Gacha (10, Gachas.Types.PlayableType.Playable), Gacha (11, Gachas.Types.PlayableType.OnlyBonus) }, con);
		con.Commit ();
		con.Close ();
		Assert.Equal (3, progress);

		var one = ChaptersPeer.RetrieveByPK (1);
		Assert.Equal ("a2", one.Name ());
		Assert.Equal ((ulong?)1, one.WorldId ());
		Assert.Equal (7ul, one.Bgm ());
		Assert.Null (ChaptersPeer.RetrieveByPK (2).ObtainedRank ());
		// Chapter 2 was stored with a null name, yet it reads back as an empty string, while
		// ObtainedRank, never set, reads back null.
		Assert.Equal ("", ChaptersPeer.RetrieveByPK (2).Name ());
		Assert.Equal (new ulong[] { 1, 2, 3 }, ChaptersPeer.RetrieveAll ().Select (c => c.Id ()));
		Assert.Equal (new ulong[] { 1, 3 }, ChaptersPeer.RetrieveByWorldId (1).Select (c => c.Id ()).OrderBy (i => i));
		var playable = GachasPeer.RetrievePlayableGachas ();
		// Only gacha 10 is Playable; the OnlyBonus gacha 11 is left out.
		Assert.Equal (10ul, Assert.Single (playable).Id ());
		Assert.True (playable [0].IsDisplayBanner ());
		Assert.Null (playable [0].PlayableCount ());
	}

	[Fact]
	public void RollbackInsideNestedTransactionUndoesTheWholeTransaction ()
	{
		FreshDataFolder ();
		var con = DataBaseManager.Instance.GetConnection ();
		con.BeginTransaction ();
		BaseChaptersPeer.DoInsert (Chapter (1, 1, "kept?"), con);
		con.BeginTransaction ();
		BaseChaptersPeer.DoInsert (Chapter (2, 1, "inner"), con);
		// Rolling back the inner level marks the whole transaction rolled back, so the Commit
		// below throws and only the outer RollBack ends it, with neither row kept.
		Assert.True (con.RollBack ());
		Assert.Throws<Exception> (() => con.Commit ());
		Assert.True (con.RollBack ());
		Assert.False (con.IsInTransaction);
		Assert.Empty (BaseChaptersPeer.RetrieveAllWithoutCache (con));

		// A failing write rolls back its own statements and rethrows: a duplicate id in a plain insert.
		BaseChaptersPeer.DoInsert (Chapter (1, 1, "first"), con);
		// The duplicate id 1 fails; the insert leaves no transaction open, and the row written
		// before it stays.
		Assert.ThrowsAny<Exception> (() => BaseChaptersPeer.DoInsert (Chapter (1, 2, "again"), con));
		Assert.False (con.IsInTransaction);
		Assert.Equal ("first", BaseChaptersPeer.RetrieveByPKWithoutCache (1, con).Name ());
		con.Close ();
	}

	[Fact]
	public void FirstUseCopiesTheKeyedOriginalAndClosedConnectionsArePooled ()
	{
		FreshDataFolder ();
		var first = DataBaseManager.Instance.GetConnection ();
		Assert.True (File.Exists (SQLiteConf.EditableFilePath));
		Assert.Equal (File.ReadAllBytes (SQLiteConf.OriginalFilePath), File.ReadAllBytes (SQLiteConf.EditableFilePath));
		// Keyed: the file does not start with the plain SQLite header.
		Assert.NotEqual ("SQLite format 3", System.Text.Encoding.ASCII.GetString (File.ReadAllBytes (SQLiteConf.EditableFilePath), 0, 15));

		var cons = new[] { first, DataBaseManager.Instance.GetConnection (), DataBaseManager.Instance.GetConnection (), DataBaseManager.Instance.GetConnection () };
		Assert.Equal (4, cons.Distinct ().Count ());
		foreach (var c in cons)
			c.Close ();
		// The pool holds three; the fourth was closed for good.
		var again = Enumerable.Range (0, 4).Select (_ => DataBaseManager.Instance.GetConnection ()).ToArray ();
		// Connections were closed in order 0 to 3 into a pool of three, so they come back last
		// closed first, and the fourth request opens a new connection.
		Assert.Equal (new[] { cons [2], cons [1], cons [0] }, again.Take (3));
		Assert.DoesNotContain (again [3], cons);
		BaseChaptersPeer.DoInsert (Chapter (1, 1, "x"), again [3]);
		// A row written on one connection is read on another, as both open the same editable file.
		Assert.Equal ("x", BaseChaptersPeer.RetrieveByPKWithoutCache (1, again [0]).Name ());

		// A later manager (next start) keeps the editable copy and its rows.
		DataBaseManager.Reset ();
		Assert.Equal ("x", BaseChaptersPeer.RetrieveByPKWithoutCache (1).Name ());
	}

	[Fact]
	public void CachedLookupsAnswerBeforeTheDatabase ()
	{
		FreshDataFolder ();
		BaseChaptersPeer.DoUpsert (new[] { Chapter (1, 1, "a"), Chapter (2, 1, "b") });
		var cached = ChaptersPeer.RetrieveByPK (1);
		Assert.Equal (2, ChaptersPeer.RetrieveAll ().Count);

		BaseChaptersPeer.DoDeleteAll ();
		BaseChaptersPeer.DoUpsert (new[] { Chapter (3, 1, "c") });
		// RetrieveByPK and RetrieveAll still answer from the cache after the table was emptied,
		// while the WithoutCache calls show the database holds only id 3.
		Assert.Same (cached, ChaptersPeer.RetrieveByPK (1));
		Assert.Null (ChaptersPeer.RetrieveByPKWithoutCache (1));
		Assert.Equal (new ulong[] { 1, 2 }, ChaptersPeer.RetrieveAll ().Select (c => c.Id ()));
		Assert.Equal (new ulong[] { 3 }, ChaptersPeer.RetrieveAllWithoutCache ().Select (c => c.Id ()));

		EntityCache.RemoveEntityForType (typeof (Chapters));
		// Once the cache for Chapters is dropped, lookups go to the database again.
		Assert.Null (ChaptersPeer.RetrieveByPK (1));
		Assert.Equal (new ulong[] { 3 }, ChaptersPeer.RetrieveAll ().Select (c => c.Id ()));

		// Delete evicts its object from the entity cache, so cached lookups no longer return it.
		var kept = new ItemInventory ();
		kept.SetId (6); kept.SetItemId (9); kept.SetCount (1);
		var gone = new ItemInventory ();
		gone.SetId (5); gone.SetItemId (9); gone.SetCount (2);
		BaseItemInventoryPeer.DoUpsert (new[] { gone, kept });
		var deleted = ItemInventoryPeer.RetrieveByPK (5);
		Assert.Equal (new ulong[] { 5, 6 }, ItemInventoryPeer.RetrieveAll ().Select (i => i.Id ()));
		deleted.Delete ();
		Assert.Null (ItemInventoryPeer.RetrieveByPK (5));
		Assert.Equal (new ulong[] { 6 }, ItemInventoryPeer.RetrieveAll ().Select (i => i.Id ()));
	}
}

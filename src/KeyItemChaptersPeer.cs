
/// <summary>
/// Fetches the first key_item_chapters row for a chapter id, reading the full row on every call
/// without EntityCache. It closes the connection only when it opened one itself.
/// </summary>
public class KeyItemChaptersPeer : BaseKeyItemChaptersPeer
{
	public static KeyItemChapters RetrieveByChapterID(ulong chapterID, SQLiteConnection con = null)
	{
		bool isNotExistsCon = (con == null);
		if (isNotExistsCon)
		{
			con  = DataBaseManager.Instance.GetConnection();
		}

		var ret = default(KeyItemChapters);
		var query = new SQLiteQuery(con, "SELECT * FROM key_item_chapters WHERE chapter_id = ? LIMIT 1 ;");
		query.Bind(chapterID);
		ret = Fetch(query);
		query.Release();

		if (isNotExistsCon)
		{
			con.Close(false);
		}

		return ret;
	}

}

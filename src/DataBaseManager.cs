using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DataBaseManager
{
	private string editableDbPath = SQLiteConf.EditableFilePath;
	private string dbCryptoKey = SQLiteConf.CryptoKey;
	private int InstancePoolMaxCount = SQLiteConf.InstancePoolMaxCount;

	private Stack<SQLiteConnection> InstancePool = new Stack<SQLiteConnection> ();

	private DataBaseManager ()
	{

		// check editable file already createed or not
		if (!File.Exists(editableDbPath)) {

			string originalFile = SQLiteConf.OriginalFilePath;
			string editableDir = SQLiteConf.EditableDirectoryPath;

			if (!Directory.Exists (editableDir)) {
				Directory.CreateDirectory (editableDir);
			}

			// when reset from APP, delete old db file. 
			// Android use base storage same db name
			string[] findedFiles = Directory.GetFiles (editableDir, "*" + SQLiteConf.DBFileName+"*", SearchOption.TopDirectoryOnly);

			// Removes every top-level file whose name contains the database name before the fresh
			// copy is written.
			foreach(string delFile in findedFiles)
			{
				File.Delete(delFile);
			}


			// Copy orginal SQliteDB file into editable dir
			// in case of Android, can not access that file, should be read via WWW class

			if (Application.platform == RuntimePlatform.Android) {			
				WWW androidFile = new WWW (originalFile);
				// Blocks until the request finishes, so the bytes written below are the complete
				// file.
				while (!androidFile.isDone) {; }
				
				using (FileStream fs = new FileStream (editableDbPath, FileMode.Create, FileAccess.Write)) {
					fs.Write (androidFile.bytes, 0, androidFile.bytes.Length);
				}

			} else {
				File.Copy (originalFile, editableDbPath);
			}

		}

	}
	// singleton pattern. 
	private static DataBaseManager instance = null;
	public SQLiteConnection GetConnection ()
	{
		SQLiteConnection dbCon = GetConnectionFromPool ();
		if (dbCon != null) {
			return dbCon;
		} else {
			dbCon = new SQLiteConnection ();
			dbCon.Open (editableDbPath);
			// The key is applied only when one is configured.
			if (!string.IsNullOrEmpty (dbCryptoKey)) {
				dbCon.Key (dbCryptoKey);
			}
		} 
		return dbCon;
	}

	public void AddConnectionToPool (SQLiteConnection con)
	{
		// The pool holds at most InstancePoolMaxCount connections, and the same one is never
		// pushed twice.
		if (InstancePool.Count < InstancePoolMaxCount && !InstancePool.Contains (con)) {
			InstancePool.Push (con);

		} else {
			// discard, can not added into pool, pool isfull. 
			con.Close (true);
		}
	}


	public static DataBaseManager Instance {
		get {
			if (instance == null) {				
				instance = new DataBaseManager ();
			}

			return instance;
		}
	}

	/// <summary>
	/// The next Instance access builds a new manager and pool.
	/// </summary>
	public static void Reset ()
	{
		if (instance != null) {
			instance.Cleanup ();
		}
		instance = null;
	}

	private SQLiteConnection GetConnectionFromPool ()
	{			
		if (InstancePool.Count > 0) {
			return InstancePool.Pop ();
		}
		return null;
	}

	private void Cleanup ()
	{
		while (InstancePool.Count > 0) {
			SQLiteConnection dbCon = InstancePool.Pop ();
			dbCon.Close (true);
		}
	}
}

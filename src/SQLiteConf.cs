/*
 * Holds the SQLite settings in a dictionary filled once by the static constructor and exposes them
 * through read-only properties. The database ships at OriginalFilePath under streaming assets,
 * while the editable copy lives under the cache data path with a name built from file name,
 * platform and table version.
 */
using System.IO;
using System.Collections.Generic;

public static class SQLiteConf {

    private static Dictionary<string, string> conf;
    static SQLiteConf() {
        conf = new Dictionary<string, string>();

        conf["TABLE_VERSION"] = "0.7.7";
        conf["DB_FILE_NAME"] = "stylish.db";
        conf["DIRECTORY_PATH"] = System.IO.Path.Combine(PathUtil.CacheDataPath, "sqlite");
        conf["DB_CRYPTO_KEY"] = "YOUR_DB_CRYPTO_KEY";
        conf["INSTANCE_POOL_MAX_COUNT"] = "3";
        // Builds dataPath/Scripts/Models/Sqlite through nested two-argument Path.Combine calls.
        conf["ENTITY_DIRECTORY_PATH"] = Path.Combine(Path.Combine(Path.Combine(UnityEngine.Application.dataPath, "Scripts"), "Models"), "Sqlite");
    }

    public static string TableVersion {
        get { return conf["TABLE_VERSION"]; }
    }

    public static string DBFileName {
        get { return conf["DB_FILE_NAME"]; }
    }

    /// <summary>
    /// DBファイルのパスを取得する
    /// </summary>
	public static string OriginalFilePath {
		get { return Path.Combine (UnityEngine.Application.streamingAssetsPath, DBFileName); }
	}

    /// <summary>
    /// 編集可能なDBファイルのパスを取得する
    /// </summary>
	public static string EditableFilePath {
		get { return Path.Combine (EditableDirectoryPath, EditableFileName); }
	}
	
	public static string EditableDirectoryPath {
		get { return conf ["DIRECTORY_PATH"]; }
	}
	
	public static string EditableFileName {
		// Example: with platform name P this yields "stylish.db.P.0.7.7", so changing
		// TABLE_VERSION points to a different editable file.
		get { return conf ["DB_FILE_NAME"] + "." + Stylish.Platform.Name + "." + conf ["TABLE_VERSION"]; }
	}

    /// <summary>
    /// DBファイルの暗号キー
    /// </summary>
    public static string CryptoKey {
        get { return conf ["DB_CRYPTO_KEY"]; }
    }

    /// <summary>
    /// プール可能数
    /// </summary>
	public static int InstancePoolMaxCount {
		// Parsed on every read; a non-numeric value would make Convert.ToInt32 throw.
		get { return System.Convert.ToInt32 (conf ["INSTANCE_POOL_MAX_COUNT"]); }
	}

    /// <summary>
    /// エンティティ保存先変更
    /// </summary>
    public static string EntityDirectoryPath {
        get { return conf ["ENTITY_DIRECTORY_PATH"]; }
    }
}

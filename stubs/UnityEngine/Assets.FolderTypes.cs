// Engine stand-in (not the real engine): host-side asset types by folder, for loads that name no type (Resources.Load(path)).
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static partial class Assets
	{
		static readonly Dictionary<string, Type> s_folderTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Host side: assets under this resources folder are of this type (e.g. "Backgrounds" holds textures), as the
		/// project's files would tell the engine; a load that names no type then gets a blank asset of it.</summary>
		public static void SetFolderType(string folder, Type type) { s_folderTypes[folder.TrimEnd('/')] = type; }

		static Type FolderType(string path)
		{
			Type type;
			int slash = path.LastIndexOf('/');
			return slash > 0 && s_folderTypes.TryGetValue(path.Substring(0, slash), out type) ? type : null;
		}
	}
}

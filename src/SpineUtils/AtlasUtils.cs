using UnityEngine;
using Spine;

namespace SpineUtils {
	/// <summary>
	/// テクスチャから Spine の Atlas を動的に作る
	/// </summary>
	public static class AtlasUtils {
		/// <summary>
		/// テクスチャ全体を regionName という名前のリージョン 1 つとする AtlasAsset を作る。
		/// 同じ名前の Attachment にこのテクスチャが表示される。
		/// </summary>
		public static AtlasAsset CreateAtlasAsset(Texture2D texture, string regionName) {
			Material material = new Material(Shader.Find("Spine/Skeleton"));
			material.name = regionName;
			material.mainTexture = texture;

			AtlasPage page = SpineUtility.CreatePage(material);
			AtlasAsset atlasAsset = ScriptableObject.CreateInstance<AtlasAsset>();
			atlasAsset.name = regionName;
			atlasAsset.materials = new Material[] { material };
			atlasAsset.regions.Add(SpineUtility.CreateRegion(regionName, texture.width, texture.height, page));
			return atlasAsset;
		}
	}
}

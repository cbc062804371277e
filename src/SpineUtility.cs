/*
 * Builds Spine attachments from a single Unity material at runtime, with no atlas file. It also
 * creates and sizes an orthographic camera for Spine content. CreateCustomAttachment chains
 * CreatePage, CreateRegion and CreateRegionAttachment, so the whole texture becomes one region on
 * one page.
 */
using UnityEngine;
using Spine;

public static class SpineUtility {
	/// <summary>
	/// Converts pixel heights into world units, 100 pixels per unit, for the camera size.
	/// </summary>
	private const float SPINE_SCALE = 0.01f;

	public static RegionAttachment CreateCustomAttachment(string name, Material mat, float scale) {
		AtlasPage atlasPage = CreatePage(mat);
		// Region size equals the texture size, so the region covers the whole page.
		AtlasRegion atlasRegion = CreateRegion(name, mat.mainTexture.width, mat.mainTexture.height, atlasPage);
		return CreateRegionAttachment(name, atlasRegion, scale);
	}

	public static AtlasPage CreatePage(Material material) {
		Texture texture = material.mainTexture;
		return new AtlasPage() {
			name = texture.name,
			rendererObject = material,
			format = Format.RGBA4444,
			minFilter = TextureFilter.Linear,
			magFilter = TextureFilter.Linear,
			uWrap = TextureWrap.ClampToEdge,
			vWrap = TextureWrap.ClampToEdge,
			width = texture.width,
			height = texture.height,
		};
	}

	public static AtlasRegion CreateRegion(string name, int w, int h, AtlasPage page) {
		int x = 0;
		int y = 0;

		// AtlasRegion.CreateからOffset系とnameだけを省いたもの
		AtlasRegion region = new AtlasRegion();
		region.name = name;
		region.page = page;
		region.rotate = false;
		// With x and y at 0 and w, h equal to the page size, the UVs run from 0 to 1, e.g. a
		// 256x128 texture gives u2 = 1 and v2 = 1.
		region.u = x / (float)page.width;
		region.v = y / (float)page.height;
		if (region.rotate) {
			region.u2 = (x + h) / (float)page.width;
			region.v2 = (y + w) / (float)page.height;
		} else {
			region.u2 = (x + w) / (float)page.width;
			region.v2 = (y + h) / (float)page.height;
		}
		region.x = x;
		region.y = y;
		region.width = Mathf.Abs(w);
		region.height = Mathf.Abs(h);
		region.originalWidth = w;
		region.originalHeight = h;
		region.offsetX = 0;
		region.offsetY = 0;
		// -1 marks a region without an index.
		region.index = -1;
		return region;
	}

	public static RegionAttachment CreateRegionAttachment(string name, AtlasRegion region, float scale) {
		// RegionAttachment.Load()で呼んでいるSetPropertyから必要な箇所を切り取って整理
		RegionAttachment attachment = new RegionAttachment(name);
		attachment.RendererObject = region;
		attachment.regionOffsetX = region.offsetX;
		attachment.regionOffsetY = region.offsetY;
		attachment.regionWidth = region.width;
		attachment.regionHeight = region.height;
		attachment.regionOriginalWidth = region.originalWidth;
		attachment.regionOriginalHeight = region.originalHeight;

		attachment.SetUVs(region.u, region.v, region.u2, region.v2, region.rotate);

		attachment.Path = attachment.Name;

		attachment.x = 0 * scale;
		attachment.y = 0 * scale;
		attachment.scaleX = 1;
		attachment.scaleY = -1;
		attachment.rotation = 0;
		// Size is the region in pixels times scale, e.g. 256 pixels at scale 0.01 gives 2.56.
		attachment.width = region.width * scale;
		attachment.height = region.height * scale;

		// UpdateOffsetRequiredのフラグは立ってるはずなのでオフセットの更新も忘れずに
		attachment.UpdateOffset();
		return attachment;
	}

	public static Camera CreateSpineAnimationCamera(int cullingMask, Transform parent = null) {
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.transform.parent = parent;
		// Sits at z = -10 looking along +z.
		cam.transform.position = new Vector3(0, 0, -10);
		cam.orthographic = true;
		cam.orthographicSize = GetSpineAnimationCameraSize();
		// Clears only depth, so it draws over what earlier cameras rendered, limited to the layers
		// in cullingMask.
		cam.clearFlags = CameraClearFlags.Depth;
		cam.cullingMask = cullingMask;
		return cam;
	}

	/// <summary>
	/// Interpolates a design height between 1024 at 4:3 portrait and 1136 at 9:16, then halves it
	/// in world units. For example, 750x1334 clamps to 0.5625, gives rate 1 and height 1136, and
	/// returns 5.68. 768x1024 gives rate 0 and returns 5.12.
	/// </summary>
	public static float GetSpineAnimationCameraSize() {
		const int UCLAMP_MAX_HEIGHT = 1136;
		const int UCLAMP_MIN_HEIGHT = 1024;

		float aspect = (float)Screen.width / Screen.height;
		float clampedAspect = Mathf.Clamp(aspect, Mathf.Min(0.75f, 0.5625f), Mathf.Max(0.75f, 0.5625f));
		// aspectRateは0-1で16:9の時は1,4:3の時は0
		float aspectRate = (clampedAspect - 0.75f) / (0.5625f - 0.75f);

		float height = (UCLAMP_MAX_HEIGHT - UCLAMP_MIN_HEIGHT) * aspectRate + UCLAMP_MIN_HEIGHT;
		return height * SPINE_SCALE / 2;
	}
}

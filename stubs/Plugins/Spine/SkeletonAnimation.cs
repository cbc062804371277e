// Spine for the engine stand-in (not Esoteric Software's spine-unity): data and atlas assets, and the component that plays a skeleton over the engine's time.
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>An atlas: its page materials and the regions cut from them.</summary>
public class AtlasAsset : ScriptableObject
{
	public Material[] materials = new Material[0];
	public List<AtlasRegion> regions = new List<AtlasRegion>();
}

/// <summary>Skeleton data with its atlases. The data is built on first use and again after Reset.</summary>
public class SkeletonDataAsset : ScriptableObject
{
	public AtlasAsset[] atlasAssets = new AtlasAsset[0];
	public float scale = 0.01f;
	[NonSerialized] SkeletonData skeletonData;

	// Like the engine, a copy does not share what was built from the data.
	void OnEnable() { skeletonData = null; }

	public void Reset() { skeletonData = null; }

	public SkeletonData GetSkeletonData(bool quiet)
	{
		if (skeletonData != null) return skeletonData;
		skeletonData = new SkeletonData { Name = name };
		// earlier atlases win, as they are searched first
		for (int i = atlasAssets.Length - 1; i >= 0; i--)
			if (atlasAssets[i] != null)
				foreach (var r in atlasAssets[i].regions) skeletonData.Regions[r.name] = r;
		return skeletonData;
	}
}

/// <summary>Plays a skeleton's animations: each frame the state advances by the engine's time and poses the skeleton.</summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public float timeScale = 1;
	public bool loop;
	[SerializeField] string _animationName;

	[NonSerialized] public Skeleton skeleton;
	[NonSerialized] public Spine.AnimationState state;
	/// <summary>Raised after Reset has built a new skeleton and state.</summary>
	public event Action<SkeletonAnimation> OnReset;
	Coroutine pending;

	void Awake()
	{
		// what was built at run time is not copied with the object
		OnReset = null;
		pending = null;
		// a placeholder prefab stands for its skeleton data with a blank one
		if (skeletonDataAsset == null && Assets.IsPlaceholder(gameObject))
			skeletonDataAsset = Assets.Placeholder<SkeletonDataAsset>(gameObject.name.Replace("(Clone)", ""));
		Reset();
	}

	/// <summary>Builds the skeleton and state anew from the data asset, and starts AnimationName if set.</summary>
	public void Reset()
	{
		skeleton = null;
		state = null;
		if (skeletonDataAsset == null) return;
		var data = skeletonDataAsset.GetSkeletonData(false);
		skeleton = new Skeleton(data);
		state = new Spine.AnimationState(new AnimationStateData(data));
		if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		if (OnReset != null) OnReset(this);
	}

	/// <summary>The animation on track 0; setting another name starts it (with loop), null or empty clears the track.</summary>
	public string AnimationName
	{
		get
		{
			var e = state == null ? null : state.GetCurrent(0);
			return e == null ? null : e.Animation.Name;
		}
		set
		{
			_animationName = value;
			if (state == null || value == AnimationName) return;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	void Update() { Update(Time.deltaTime); }

	public void Update(float deltaTime)
	{
		if (state == null) return;
		state.Update(deltaTime * timeScale);
		state.Apply(skeleton);
		// the engine counts as busy while an animation that ends by itself is playing
		if (pending == null && Playing && isActiveAndEnabled) pending = StartCoroutine(WhilePlaying());
	}

	bool Playing { get { return state != null && state.HasPending && timeScale > 0 && state.TimeScale > 0; } }
	IEnumerator WhilePlaying()
	{
		yield return new WaitWhile(() => this && Playing);
		pending = null;
	}
	void OnDisable() { pending = null; }
}

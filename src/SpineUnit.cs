/*
 * Wraps a Spine SkeletonAnimation on its own GameObject. It plays clips on track 0, swaps the
 * breast slot attachments, tints, fades and mirrors the character. Init must run before the other
 * members, because it assigns the data asset and caches the slot data that SetBustSize writes. A
 * non-looping clip started by SetAnimation or AddAnimation falls back to defaultAnimationName when
 * nothing is queued after it. The data asset given to Init is owned by the unit: its textures,
 * materials and atlas assets are destroyed when Init replaces it and when the unit is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Spine;

public class SpineUnit : MonoBehaviour {
	/// <summary>
	/// The asset from the last Init call, which this unit destroys.
	/// </summary>
	private SkeletonDataAsset customDataAsset;
	private SkeletonAnimation anim;

	private static class AttachmentNames {
		public const string BODY_BREAST = "body_breast";
		public const string BODY_BREAST_LARGE = "body_breast_large";
		public const string ARMOR_BREAST = "armor_breast";
		public const string ARMOR_BREAST_LARGE = "armor_breast_large";
	}
	private static class SlotNames {
		public const string BODY_BREAST = "body_breast";
		public const string ARMOR_BREAST = "armor_breast";
	}

	/// <summary>
	/// Clip resumed, looping, after a non-looping clip ends with nothing queued;
	/// SetDefaultAnimation changes it without checking that the clip exists.
	/// </summary>
	private string defaultAnimationName = MotionWeaponAnimationNames.breath.GetAnimationName();

	/// <summary>
	/// SlotData belongs to the skeleton data, so the AttachmentName written here also sets the
	/// setup pose that Reset rebuilds from.
	/// </summary>
	private SlotData bodyBreastSlotData, armorBreastSlotData;

	public static SpineUnit Create(string name = null) {
		GameObject obj = new GameObject(name);
		// AddComponent runs Awake at once, so anim is already set when Create returns.
		SpineUnit spineUnit = obj.AddComponent<SpineUnit>();
		return spineUnit;
	}

	private void Awake() {
		// Reuses a SkeletonAnimation already on the object, or adds one.
		anim = GetComponent<SkeletonAnimation>();
		if (!anim) {
			anim = gameObject.AddComponent<SkeletonAnimation>();
		}
	}

	private void Start() {
		// Shadows are turned off once, at Start, so renderers added later keep their own settings.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			r.castShadows = false;
			r.receiveShadows = false;
		}
	}

	private void OnDestroy() {
		if (customDataAsset) {
			DestroyDataAsset(customDataAsset);
		}
		customDataAsset = null;
	}

	/// <summary>
	/// Destroys each material's texture and then the material, then each atlas asset, and finally
	/// the data asset; anything else still holding this asset loses it.
	/// </summary>
	private void DestroyDataAsset(SkeletonDataAsset dataAsset) {
		for (int i = 0, imax = dataAsset.atlasAssets.Length; i < imax; i++) {
			AtlasAsset atlasAsset = dataAsset.atlasAssets[i];
			foreach (Material m in atlasAsset.materials) {
				UnityEngine.Object.Destroy(m.mainTexture);
				UnityEngine.Object.Destroy(m);
			}
			UnityEngine.Object.Destroy(dataAsset.atlasAssets[i]);
		}
		UnityEngine.Object.Destroy(dataAsset);
	}

	public float TimeScale {
		get { return anim.timeScale; }
		set { anim.timeScale = value; }
	}

	public int SortingOrder {
		get { return gameObject.renderer.sortingOrder; }
		set { gameObject.renderer.sortingOrder = value; }
	}

	// アニメーションを動作させるための初期化
	public void Init(SkeletonDataAsset dataAsset) {
		// The previously owned asset is freed before the new one is taken over.
		if (customDataAsset) {
			DestroyDataAsset(customDataAsset);
		}

		customDataAsset = dataAsset;

		anim.skeletonDataAsset = dataAsset;
		// Reset rebuilds the skeleton from the newly assigned asset.
		anim.Reset();

		SkeletonData skeletonData = anim.skeletonDataAsset.GetSkeletonData(false);
		bodyBreastSlotData = skeletonData.FindSlot(SlotNames.BODY_BREAST);
		armorBreastSlotData = skeletonData.FindSlot(SlotNames.ARMOR_BREAST);
	}

	public void RandomSeekCurrentAnimation() {
        // Does nothing when track 0 is empty; otherwise it jumps to a random time, e.g. anywhere
        // from 0 to 2 seconds for a clip with EndTime 2.
        var entry = anim.state.GetCurrent(0);
        if (entry == null)
        {
            return;
        }
		entry.Time = UnityEngine.Random.Range(0, entry.EndTime);
	}

	// 胸のサイズを設定する
	public void SetBustSize(BustSizeType type) {
		// None clears both slots. Small and Large use the matching attachment only when the
		// skeleton can find it, and clear that slot otherwise. Any other value changes nothing.
		switch (type) {
		case BustSizeType.None:
			anim.skeleton.SetAttachment(SlotNames.BODY_BREAST, null);
			anim.skeleton.SetAttachment(SlotNames.ARMOR_BREAST, null);
			bodyBreastSlotData.AttachmentName = null;
			armorBreastSlotData.AttachmentName = null;
			break;
		case BustSizeType.Small:
			if(anim.skeleton.GetAttachment(SlotNames.BODY_BREAST, AttachmentNames.BODY_BREAST) != null) {
				anim.skeleton.SetAttachment(SlotNames.BODY_BREAST, AttachmentNames.BODY_BREAST);
				bodyBreastSlotData.AttachmentName = AttachmentNames.BODY_BREAST;
			}
			else {
				anim.skeleton.SetAttachment(SlotNames.BODY_BREAST, null);
				bodyBreastSlotData.AttachmentName = null;
			}
			if(anim.skeleton.GetAttachment(SlotNames.ARMOR_BREAST, AttachmentNames.ARMOR_BREAST) != null) {
				anim.skeleton.SetAttachment(SlotNames.ARMOR_BREAST, AttachmentNames.ARMOR_BREAST);
				armorBreastSlotData.AttachmentName = AttachmentNames.ARMOR_BREAST;
			}
			else {
				anim.skeleton.SetAttachment(SlotNames.ARMOR_BREAST, null);
				armorBreastSlotData.AttachmentName = null;
			}
			break;
		case BustSizeType.Large:
			if (anim.skeleton.GetAttachment(SlotNames.BODY_BREAST, AttachmentNames.BODY_BREAST_LARGE) != null) {
				anim.skeleton.SetAttachment(SlotNames.BODY_BREAST, AttachmentNames.BODY_BREAST_LARGE);
				bodyBreastSlotData.AttachmentName = AttachmentNames.BODY_BREAST_LARGE;
			} else {
				anim.skeleton.SetAttachment(SlotNames.BODY_BREAST, null);
				bodyBreastSlotData.AttachmentName = null;
			}
			if (anim.skeleton.GetAttachment(SlotNames.ARMOR_BREAST, AttachmentNames.ARMOR_BREAST_LARGE) != null) {
				anim.skeleton.SetAttachment(SlotNames.ARMOR_BREAST, AttachmentNames.ARMOR_BREAST_LARGE);
				armorBreastSlotData.AttachmentName = AttachmentNames.ARMOR_BREAST_LARGE;
			} else {
				anim.skeleton.SetAttachment(SlotNames.ARMOR_BREAST, null);
				armorBreastSlotData.AttachmentName = null;
			}
			break;
		}
	}

	// 渡されたアニメーション名が存在するかを確認する
	public bool HasAnimation(string animationName) {
		// Null or empty names count as missing, so the play methods return null for them.
		if (string.IsNullOrEmpty(animationName)) { return false; }
		return anim.skeleton.Data.FindAnimation(animationName) != null;
	}

	// 話しかけモーション等を終えた際に戻るモーションを設定
	public void SetDefaultAnimation(string animationName) {
		defaultAnimationName = animationName;
	}

	// ポーズをリセットに戻す
	public void ResetPose() {
		anim.Reset();
	}

	// アニメーションを再生もしくは待機させる
	public TrackEntry SetAnimation(string animationName, bool loop, Action onFinish = null) {
		// Replaces whatever is on track 0 and returns null when the clip is missing. onFinish is
		// used only for non-looping clips.
		if (!HasAnimation(animationName)) { return null; }

		var entry = anim.state.SetAnimation(0, animationName, loop);
        if (!loop)
        {
            entry.Complete += delegate(Spine.AnimationState animationState, int trackIndex, int loopCount)
            {
                if (onFinish != null)
                {
                    onFinish();
                }

                // Returns to the default clip only if no other entry was queued behind this one
                // before it completed.
                if (entry.next == null)
                {
                    animationState.SetAnimation(0, defaultAnimationName, true);
                }
            };
        }
        else if (onFinish != null)
        {
        }

		// 何つってもモーションの始点のポーズほしい問題
		anim.Update(0f);

		return entry;
	}

	// アニメーションを一回だけ再生する
	// 再生が終わったあとは何も起こらない
	public TrackEntry SetOneTimeAnimation(string animationName, bool loop = false, Action onFinish = null) {
		// Same as SetAnimation except that nothing is started when the clip completes.
		if (!HasAnimation(animationName)) { return null; }

		var entry = anim.state.SetAnimation(0, animationName, loop);
		if (!loop) {
			entry.Complete += delegate(Spine.AnimationState animationState, int trackIndex, int loopCount) {
				if (onFinish != null) {
					onFinish();
				}
			};
		}
		else if (onFinish != null) {
		}

		// 何つってもモーションの始点のポーズほしい問題
		anim.Update(0f);

		return entry;
	}

	// アニメーションを待機させる
	public TrackEntry AddAnimation(string animationName, bool loop, Action onFinish = null) {
		if (!HasAnimation(animationName)) { return null; }

		// Queues the clip on track 0 behind the current entry with no delay. The pose is not
		// updated here because the clip does not start yet.
		TrackEntry entry = anim.state.AddAnimation(0, animationName, loop, 0);
		if (!loop) {
			entry.Complete += delegate(Spine.AnimationState animationState, int trackIndex, int loopCount) {
				if (onFinish != null) {
					onFinish();
				}

				if (entry.next == null) {
					animationState.SetAnimation(0, defaultAnimationName, true);
				}
			};
		}
		else if (onFinish != null) {
		}

		return entry;
	}

	// アニメーション全てを停止
	public void StopAllAnimations() {
		anim.state.ClearTracks();
	}

	public void SetColor(Color color) {
		anim.skeleton.A = color.a;
		anim.skeleton.R = color.r;
		anim.skeleton.G = color.g;
		anim.skeleton.B = color.b;
	}

	public Bone FindBone(string boneName) {
		return anim.skeleton.FindBone(boneName);
	}

	public void Fade(float time, bool isIn) {
		StartCoroutine(_Fade(time, isIn));
	}

	private IEnumerator _Fade(float time, bool isIn) {
		// Alpha moves by 1/time per second from the current value, e.g. time 0.5 fading in from 0
		// reaches 1 after about 0.5 seconds. With time 0 the step is infinite and the fade ends
		// after one frame.
		float step = isIn ? 1f / time : - 1f / time;
		float alpha = anim.skeleton.A;

		// && binds tighter than ||, so this reads as "fading in and below 1, or fading out and
		// above 0".
		while (isIn && alpha < 1f || !isIn && alpha > 0f) {
			anim.skeleton.A = alpha;
			yield return null;
			alpha += step * Time.deltaTime;
		}
		// The last step usually overshoots, so alpha is set exactly to 1 or 0.
		anim.skeleton.A = isIn ? 1f : 0f;
	}

	public void FlipX() {
		Vector3 scale = transform.localScale;
		// scale.x = -scale.x とならないのはUnity使いの温かみなのか？
		float x2 = scale.x * -1;
		transform.localScale = new Vector3(x2, scale.y, scale.z);
	}

	public void LookToRight(bool toRight) {
		if (toRight != IsLookingToRight()) {
			FlipX();
		}
	}

	public bool IsLookingToRight() {
		// A negative x scale counts as facing right, so LookToRight(true) leaves a unit with x
		// scale -1 unflipped.
		return transform.localScale.x < 0;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine;
using SpineUtils;

/// <summary>
/// ガチャのアニメーションを制御するクラス。
/// </summary>
public class GachaAnimationPlayer : MonoBehaviour
{
	#region 内部構造

	/// <summary>
	/// アニメーション種別。SpineのSkin名と紐づく。
	/// </summary>
	public enum AnimationType
	{
		/// <summary>
		/// Each value must have an entry in SKIN_NAMES and GETITEM_ATTACHMENT_NAME_BASE, or a
		/// dictionary lookup throws.
		/// </summary>
		CHARACTER,
		EQUIPMENTS
	}

	/// <summary>
	/// 表示するガチャアイテム情報。
	/// </summary>
	public struct GachaItem
	{
		/// <summary>
		/// rarity must be 1 to 7; every rarity table is keyed only on those values, and 6 and 7
		/// reuse the rarity 5 assets.
		/// </summary>
		public readonly int rarity;
		public readonly string name;
		public readonly bool skillLevelUp;
		public readonly Texture2D itemTexture;
		public readonly Action onPlayVoice;

		public GachaItem(int rarity, string name, bool skillLevelUp, Texture2D itemTexture, Action onPlayVoice = null)
		{
			this.rarity = rarity;
			this.name = name;
			this.skillLevelUp = skillLevelUp;
			this.itemTexture = itemTexture;
			this.onPlayVoice = onPlayVoice;
		}
	}

	/// <summary>
	/// TrackEntryのインデックス。
	/// </summary>
	private static class TrackIndex
	{
		/// <summary>
		/// Each track plays independently, so the item, level-up and fire layers overlay the main
		/// sequence without replacing it.
		/// </summary>
		public const int MAIN_SEQUENCE = 0;
		public const int GET_ITEM = 1;
		public const int SKILL_LEVEL_UP = 2;
		public const int FIRE = 3;
	}
	#endregion

	#region 定数

	private static readonly Dictionary<AnimationType, string> SKIN_NAMES = new Dictionary<AnimationType, string>() {
		{ AnimationType.CHARACTER, "character" },
		{ AnimationType.EQUIPMENTS, "equipment" },
	};

	private static readonly Dictionary<AnimationType, string> GETITEM_ATTACHMENT_NAME_BASE
	= new Dictionary<AnimationType, string>() {
		{ AnimationType.CHARACTER, "character_cutin" },
		{ AnimationType.EQUIPMENTS, "equipment" },
	};

	private static readonly string GETITEM_SLOT_NAME = "get_item";
	private static readonly string GETITEM_SLOT_NAME_ADD = "get_item_add";

	// 単演出アニメーションの名前。キーにレアリティ。
	private static readonly Dictionary<int, string> SINGLE_ANIMATION_NAMES_BY_RARITY = new Dictionary<int, string>() {
		{1, "single_rarity1"},
		{2, "single_rarity2"},
		{3, "single_rarity3"},
		{4, "single_rarity4"},
		{5, "single_rarity5"},
		{6, "single_rarity5"},
		{7, "single_rarity5"},
	};

	// 複数演出アニメーションの名前。キーにレアリティ。
	private static readonly Dictionary<int, string> MULTI_ANIMATION_NAMES_BY_RARITY = new Dictionary<int, string>() {
		{1, "multi_rarity1"},
		{2, "multi_rarity2"},
		{3, "multi_rarity3"},
		{4, "multi_rarity4"},
		{5, "multi_rarity5"},
		{6, "multi_rarity5"},
		{7, "multi_rarity5"},
	};

	// 複数演出アニメーション内のアイテムアニメーションの名前。キーにレアリティ。
	private static readonly Dictionary<int, string> MULTI_ITEM_ANIMATION_NAMES_BY_RARITY = new Dictionary<int, string>() {
		{1, "rarity1"},
		{2, "rarity2"},
		{3, "rarity3"},
		{4, "rarity4"},
		{5, "rarity5"},
		{6, "rarity5"},
		{7, "rarity5"},
	};

	// 複数演出アニメーション内のアイテムアニメーションのデフォルトAttachment名。
	private static readonly string DEFAULT_ITEM_ATTACHMENT_NAME_IN_RARITY_ANIMATION = "get_item_1";

	// アイテムレアリティに対応する、複数演出アニメーションの石Attachmentの名前。
	private static readonly Dictionary<int, string> STONE_ATTACHMENT_NAME_BY_RARITY = new Dictionary<int, string>() {
		{1, "stone_normal"},
		{2, "stone_normal"},
		{3, "stone_gold"},
		{4, "stone_rainbow"},
		{5, "stone_rainbow"},
		{6, "stone_rainbow"},
		{7, "stone_rainbow"},
	};

	// 複数演出アニメーションの石Attachmentのデフォルト名。
	private static readonly string DEFAULT_STONE_ATTACHMENT_NAME = "stone_normal";

	#endregion

	#region メンバ

	private BoxCollider touchCollider;
	private SkeletonAnimation skeletonAnimation;
	private Action touchAction;
	private EventListener eventListener;
	public Action finishCallback;

	#endregion

	#region メソッド

	/// <summary>
	/// ガチャアイテムアニメーションのAttachment名を返します。
	/// </summary>
	private string GetItemAttachmentName(AnimationType animationType, int index)
	{
		// index is zero-based and the name is one-based; for example CHARACTER with index 0 gives
		// "character_cutin_1".
		return GETITEM_ATTACHMENT_NAME_BASE[animationType] + "_" + (index + 1);
	}

	/// <summary>
	/// 指定したアイテム数で実行する複数演出のアニメーション名を返します。
	/// </summary>
	private string GetMultiAnimationName(GachaItem[] gachaItems)
	{
		// The highest rarity among the items picks the whole multi animation; for example rarities
		// {2, 4, 3} give "multi_rarity4". An empty array makes Max throw.
		return MULTI_ANIMATION_NAMES_BY_RARITY[gachaItems.Max(item => item.rarity)];
	}

	/// <summary>
	/// Awake（このオブジェクトがゲーム内に生成された後に呼ばれる）
	/// </summary>
	private void Awake()
	{
		this.skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

		// skeletonDataAssetはプレハブからコピーしないと、複数存在したときに
		// 互いのAttachment変更がコライドするので、コピーしておく。
		skeletonAnimation.skeletonDataAsset = Instantiate(
			skeletonAnimation.skeletonDataAsset
		) as SkeletonDataAsset;

		// SpineのAnimationを撮影するためのカメラを生成する。
		Camera camera = SpineUtility.CreateSpineAnimationCamera(1 << LayerType.GachaAnimation.GetIndex(), transform);
		// The object's layer must match the camera's culling mask from the line above, or the
		// camera will not render the skeleton.
		gameObject.layer = LayerType.GachaAnimation.GetIndex();

		// 画面タッチ用コライダーを設置する。
		// このオブジェクトに貼り付けることでタッチ判定のイベントを受け取れる。
		this.touchCollider = gameObject.AddComponent<BoxCollider>();
		this.touchCollider.isTrigger = true;
		// The viewport corner in world space is doubled to get a full-screen size, assuming the
		// camera is centred on this transform; z is zeroed so the collider is flat.
		Vector3 colliderSize = camera.ViewportToWorldPoint(new Vector2(1, 1)) * 2;
		colliderSize.z = 0;
		this.touchCollider.size = colliderSize;

		// Spineのイベントを受け取れるようにする。
		this.eventListener = gameObject.AddComponent<EventListener>();
		this.eventListener.AddListener(
			"play_se",
			(animationState, trackIndex, e) => {
				// The event string must parse as an unsigned integer sound ID; anything else makes
				// ulong.Parse throw.
				AudioPlayer.GetInstance().PlaySE(ulong.Parse(e.String));
			});

		this.eventListener.AddListener(
			"fire",
			(animationState, trackIndex, e) => {
				switch (e.String)
				{
				case "start":
					// The fire effect loops on its own track until the matching "end" event; any
					// other string is ignored.
					animationState.SetAnimation(TrackIndex.FIRE, "fire", true);
					break;
				case "end":
					animationState.ClearTrack(TrackIndex.FIRE);
					break;
				}
			});
	}

	/// <summary>
	/// Start（オブジェクトが非アクティブでない最初のフレームでのUpdate前に呼ばれる）
	/// </summary>
	private void Start()
	{
		// 演出が始まるまでタッチを無効にしておく。
		this.touchCollider.enabled = false;
	}

	/// <summary>
	/// Update（毎フレーム経過前に呼ばれる）
	/// </summary>
	private void Update()
	{
		// アイテム名とテキストラインのAttachmentを毎フレーム外す。
		this.skeletonAnimation.skeleton.FindSlot("get_item_name").Attachment = null;
		// Clearing runs every frame because the animation sets these attachments again on each
		// update.
		this.skeletonAnimation.skeleton.FindSlot("text_line").Attachment = null;
	}

	/// <summary>
	/// 複数演出を再生する。
	/// </summary>
	public void PlayMulti(AnimationType animationType, GachaItem[] gachaItems)
	{
		// 表示対象のアイテムテクスチャから、animation表示用のatlasを生成し、
		// skeletonDataAssetに埋め込む。キャラクター演出と装備演出で動的に絵を
		// 取り替えたり、ガチャを引くアイテム数で表示枚数を切り替えたりする
		// ことができる。
		AtlasAsset[] atlasAssets = new AtlasAsset[gachaItems.Length];
		// Atlas i is named after attachment index i, so the order of items decides which picture
		// shows in which slot.
		for (int i = 0, size = gachaItems.Length; i < size; i++)
		{
			GachaItem item = gachaItems[i];
			atlasAssets[i] = AtlasUtils.CreateAtlasAsset(item.itemTexture, GetItemAttachmentName(animationType, i));
		}
		List<AtlasAsset> _atlasAssets = skeletonAnimation.skeletonDataAsset.atlasAssets.ToList();
		// Generated atlases go first so their regions are found ahead of the prefab's; the data
		// asset then has to be reset for the new list to take effect.
		_atlasAssets.InsertRange(0, atlasAssets);
		skeletonAnimation.skeletonDataAsset.atlasAssets = _atlasAssets.ToArray();
		skeletonAnimation.skeletonDataAsset.Reset();

		// 「キャラ演出」と「装備演出」それぞれのSkeleton内SkinとAttachment名を指定。
		skeletonAnimation.initialSkinName = SKIN_NAMES[animationType];
		// The skin is applied only when the skeleton is rebuilt, so it is set before Reset.
		skeletonAnimation.Reset();

		// 演出アニメーションを取得する。
		Spine.Animation animation = skeletonAnimation.state.Data.SkeletonData.FindAnimation(GetMultiAnimationName(gachaItems));

		// アニメーション内の石Attachmentを、レアリティに応じて変更する。
		ReplaceStoneAttachmentInAnimation(animation, gachaItems);

		// 演出アニメーションから「アイテム演出」アニメーションを取得し、辞書にする。
		Dictionary<int, Spine.Animation> itemAnimations
		= MULTI_ITEM_ANIMATION_NAMES_BY_RARITY.ToDictionary(
			p => p.Key,
			p => skeletonAnimation.state.Data.SkeletonData.FindAnimation(p.Value));

		// レアリティアニメーションの前回Attachmentを辞書管理し、
		// デフォルトを格納。レアリティ別。
		Dictionary<int, string> prevAttachmentNameByRarity
		= itemAnimations.ToDictionary(
			p => p.Key,
			p => DEFAULT_ITEM_ATTACHMENT_NAME_IN_RARITY_ANIMATION);

		int itemSlotIndex = skeletonAnimation.skeleton.FindSlotIndex(GETITEM_SLOT_NAME);
		// The same attachment swap is applied to both the normal slot and its additive slot so the
		// two stay in step.
		int itemSlotIndex2 = skeletonAnimation.skeleton.FindSlotIndex(GETITEM_SLOT_NAME_ADD);

		// 何番目のアイテムを演出中かのカウンタ。
		int counter = 0;

		// ボイス再生イベントで、演出中のアイテムのボイスを再生する。
		eventListener.AddListener(
			"play_voice",
			(animationState, trackIndex, e) => {
				// counter is raised by each "trigger" event, so a voice event coming before the
				// first trigger would index -1 and throw.
				GachaItem item = gachaItems[counter - 1];
				if (item.onPlayVoice != null)
				{
					item.onPlayVoice();
				}
			});

		// Spineアニメーションを実行する処理を変数へ入れておく。
		Action playExecAnimation = delegate {
			// 順番に演出アニメーションを実行するコールバック。
			TrackEntry multiEntry = skeletonAnimation.state.SetAnimation(TrackIndex.MAIN_SEQUENCE, animation, false);
			// Each "trigger" moves on to the next item; there must be no more triggers than items
			// or the index goes out of range.
			multiEntry.Event += delegate (Spine.AnimationState animationState, int trackIndex, global::Spine.Event e) {
				if (e.Data.Name != "trigger") return;

				// 対象アニメーションが発火タイミングになったら発火

				counter++;
				GachaItem item = gachaItems[counter - 1];
				Spine.Animation itemAnimation = itemAnimations[item.rarity];
				// Item animations are shared between rarities, so the attachment name used last time
				// is remembered under one key per animation so the next swap can find and rename it.
				int animationKey = itemAnimations.First(p => p.Value == itemAnimation).Key;
				string prevAttachmentName = prevAttachmentNameByRarity[animationKey];
				// With counter 2 this gives "get_item_2", matching the attachment built for item
				// index 1.
				string nextAttachmentName = "get_item_" + counter;
				prevAttachmentNameByRarity[animationKey] = nextAttachmentName;
				AttachmentReplacer.TargetAttachments targetAttachments = new AttachmentReplacer.TargetAttachments();
				targetAttachments.Add(itemSlotIndex , prevAttachmentName, nextAttachmentName);
				targetAttachments.Add(itemSlotIndex2, prevAttachmentName, nextAttachmentName);
				AttachmentReplacer.ReplaceInAnimation(itemAnimation, targetAttachments);

				// Starting on the GET_ITEM track cuts off the previous item's animation.
				animationState.SetAnimation(TrackIndex.GET_ITEM, itemAnimation, false);
			};
			multiEntry.End += delegate (Spine.AnimationState animationState, int trackIndex) {

				// 演出アニメーションが終わったときのコールバックを呼ぶ。

				if (finishCallback != null)
				{
					// The finish callback can also fire from a skip, so it may be called twice in
					// a single run.
					finishCallback();
				}
			};
		};

		StartAnimationSequence(playExecAnimation);
	}

	/// <summary>
	/// 単演出を再生する。
	/// </summary>
	public void PlaySingle(AnimationType animationType, GachaItem item)
	{
		// 表示対象のアイテムテクスチャから、animation表示用のatlasを生成し、
		// skeletonDataAssetに埋め込む。キャラクター演出と装備演出で動的に絵を
		// 取り替えることができる。
		item.itemTexture.name = GetItemAttachmentName(animationType, 0);
		// The texture is renamed first so the atlas region name matches the skin's attachment
		// name, for example "equipment_1".
		AtlasAsset atlasAsset = AtlasUtils.CreateAtlasAsset(item.itemTexture, item.itemTexture.name);
		List<AtlasAsset> _atlasAssets = skeletonAnimation.skeletonDataAsset.atlasAssets.ToList();
		_atlasAssets.Insert(0, atlasAsset);
		skeletonAnimation.skeletonDataAsset.atlasAssets = _atlasAssets.ToArray();
		skeletonAnimation.skeletonDataAsset.Reset();

		// 「キャラ演出」と「装備演出」それぞれのSkeleton内SkinとAttachment名を指定。
		skeletonAnimation.initialSkinName = SKIN_NAMES[animationType];
		skeletonAnimation.Reset();

		// トリガーイベントで、スキルレベルアップ演出を発火するコールバックをセットする。
		eventListener.AddListener(
			"trigger",
			(animationState, trackIndex, e) => {
				// Only the single-pull path listens for "trigger"; the multi-pull path handles
				// that event on its own track entry.
				if (item.skillLevelUp)
				{
					// UIをアニメーションさせる。
					animationState.SetAnimation(
						TrackIndex.SKILL_LEVEL_UP,
						"levelup",
						false);
				}
			});

		// ボイス再生イベントで、アイテムのボイスを再生する。
		eventListener.AddListener(
			"play_voice",
			(animationState, trackIndex, e) => {
				if (item.onPlayVoice != null)
				{
					item.onPlayVoice();
				}
			});

		// Spineアニメーションを実行する処理を変数へ入れておく。
		Action playExecAnimation = delegate {
			// 演出アニメーションを実行する。
			TrackEntry singleEntry = skeletonAnimation.state.SetAnimation(
				TrackIndex.MAIN_SEQUENCE,
				SINGLE_ANIMATION_NAMES_BY_RARITY[item.rarity],
				false);
			singleEntry.End += delegate (Spine.AnimationState animationState, int trackIndex) {

				// 演出アニメーションが終わったときのコールバックを呼ぶ。

				if (finishCallback != null)
				{
					finishCallback();
				}
			};
		};

		StartAnimationSequence(playExecAnimation);
	}

	/// <summary>
	/// 冒頭アニメーションと待機アニメーションを再生し、タッチで演出本体を開始、
	/// 以降のタッチでスキップするように設定する。
	/// </summary>
	/// <param name="playExecAnimation">演出本体のアニメーションを実行する処理。</param>
	private void StartAnimationSequence(Action playExecAnimation)
	{
		// 演出冒頭のアニメーションを実行する。
		skeletonAnimation.state.SetAnimation(TrackIndex.MAIN_SEQUENCE, "opening", false);

		// 冒頭の後に待機アニメーションをループでセット。
		TrackEntry mainEntry = skeletonAnimation.state.AddAnimation(
			TrackIndex.MAIN_SEQUENCE,
			"repetition",
			true,
			0);

		// 待機アニメーションが始まったらタッチ可能にする。
		mainEntry.Start += delegate (Spine.AnimationState animationState, int t) {

			// タッチを有効にして、演出スキップ機能を付加。
			this.touchCollider.enabled = true;
			// The first tap after the idle loop starts the main animation; the handler then
			// replaces itself so that later taps skip.
			touchAction = delegate {

				// 演出アニメーションの実行処理を呼ぶ。
				playExecAnimation();

				touchAction = delegate {

					// 次の"skip"イベントまでスキップする。
					// スキップ先がなければ停止して終了コールバックを呼ぶ。

					TrackEntry entry = animationState.GetCurrent(TrackIndex.MAIN_SEQUENCE);
					// If there is no further "skip" event, the timescale is set to 0, which
					// freezes the animation on its current frame instead of finishing it.
					bool skipped = this.SkipToNextEvent(entry, "skip");
					if (!skipped)
					{
						// Freezing time stops the End event, so the finish callback is called here
						// directly.
						skeletonAnimation.state.TimeScale = 0;
						if (finishCallback != null)
						{
							finishCallback();
						}
					}
				};
			};
		};
	}

	/// <summary>
	/// 指定したイベントフレームまで、瞬間的にTrackEntryをスキップしてtrueを返します。
	/// スキップ先がない場合はfalseを返します。
	/// </summary>
	private bool SkipToNextEvent(TrackEntry entry, string eventName)
	{
		// Only the first EventTimeline is searched, and its events are taken to be in time order.
		EventTimeline evTimeline = entry.Animation.Timelines.Find((Timeline tl) => tl is EventTimeline) as EventTimeline;
		if (evTimeline == null) return false;
		float? skipEntryTime = null;
		for (int i = 0; i < evTimeline.Events.Length; i++)
		{
			if (evTimeline.Events[i].Data.Name != eventName) continue;
			// The event must be strictly after the current time, so tapping right on a skip frame
			// moves on to the next one.
			if (evTimeline.Frames[i] > entry.Time)
			{
				skipEntryTime = evTimeline.Frames[i];
				break;
			}
		}
		if (!skipEntryTime.HasValue) return false;
		entry.Time = skipEntryTime.Value;
		return true;
	}

	/// <summary>
	/// タッチスキップイベントを実行する。
	/// </summary>
	private void OnMouseDown()
	{
		// The collider is disabled before the action runs, so a tap cannot be handled twice within
		// 0.6 seconds.
		StartCoroutine(DisableTouchMomentary());
		if (touchAction != null)
		{
			touchAction();
		}
	}

	/// <summary>
	/// 連続タッチによる誤動作を防ぐため、タッチ後しばらくタッチ操作を無効にする。
	/// </summary>
	private IEnumerator DisableTouchMomentary()
	{
		touchCollider.enabled = false;
		yield return new WaitForSeconds(0.6f);
		// This re-enables touch even if something else disabled it during the wait.
		touchCollider.enabled = true;
	}

	/// <summary>
	/// 指定したアニメーション内の「石」Attachmentを、指定したアイテムレアリティに対応する
	/// Attachmentで差し替えます。
	/// </summary>
	/// <param name="animation">差し替えの対象にするアニメーション。</param>
	/// <param name="items">差し替えに使用するアイテムの配列。</param>
	private void ReplaceStoneAttachmentInAnimation(Spine.Animation animation, GachaItem[] items)
	{
		AttachmentReplacer.TargetAttachments targetAttachments = new AttachmentReplacer.TargetAttachments();
		for (int i = 0; i < items.Length; i++)
		{
			// Stone slots are numbered from 1, so item index 0 maps to slots "stone1_1" and
			// "stone1_2".
			string slotName = "stone" + (i + 1);
			int slotIndex1 = skeletonAnimation.skeleton.FindSlotIndex(slotName + "_1");
			int slotIndex2 = skeletonAnimation.skeleton.FindSlotIndex(slotName + "_2");
			// Every stone starts out with the default attachment, so only the rarity's replacement
			// changes.
			string replacement = STONE_ATTACHMENT_NAME_BY_RARITY[items[i].rarity];
			targetAttachments.Add(slotIndex1, DEFAULT_STONE_ATTACHMENT_NAME, replacement);
			targetAttachments.Add(slotIndex2, DEFAULT_STONE_ATTACHMENT_NAME, replacement);
		}
		AttachmentReplacer.ReplaceInAnimation(animation, targetAttachments);
	}

	#endregion
}

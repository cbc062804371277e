/*
 * Runs the home page and the header and footer that other pages share. On activation it either
 * re-shows objects it already built, or loads the UI, header/footer, background and 3D home space
 * through Main.Res, wires the tap callbacks, creates the party's Spine units and then unlocks the
 * page. The header and footer stay alive across page changes: OnChange retitles them and resets
 * them for the incoming controller, and other pages adjust them through SetupHeaderFooter. Update
 * polls the player labels, gyro yaw and the Escape key every frame. Moving to BattleCtrl frees the
 * home UI, resources and units.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

//  ホーム画面制御クラス
public sealed class HomeCtrl : BasePageCtrl, IBackKeyEventReceiver
{
	/// <summary>
	/// Page-event argument that, when ArgsPageEventParser.Parse finds it and no tutorial-clear
	/// dialog is shown, makes OnActive mask the footer multi button.
	/// </summary>
	public const string TUTORIAL_MASK_MULTI_PAGE_EVENT_ARG = "home_ctrl_tutorial_mask_multi";

	private const string RES_KEY_UI = "ui_home";
	private const string RES_KEY_BG = "bg_home";

	private const string RES_KEY_UI_HEADER_AND_FOOTER = "ui_header_and_footer";

	/// <summary>
	/// Resource list built in Awake; OnActive uses it both to test whether everything is already
	/// loaded and to load it.
	/// </summary>
	private ResMng.Item[] items;

	private UIPageHome uiHome;
	private UIPageHeader uiHeader;
	private UIPageFooter uiFooter;
	private UIPanel headerAndFooterPanel;
	public UIPanel HeaderAndFooterPanel {
		get {
			return headerAndFooterPanel;
		}
	}

	/// <summary>
	/// Returns -1 until the footer exists, which happens only inside the first load callback of
	/// OnActive.
	/// </summary>
	public int FooterWidth {
		get {
			if (uiFooter) {
				return uiFooter.Width;
			} else {
				return -1;
			}
		}
	}
	
	private HomeCameraAction cameraAction;

	private const string RES_KEY_HOMESPACE = "PageHome/3DObjects/HomeSpace";

	private bool init;
	private NewsListCtrl newsCtrl;

	private HomeSpace homeSpace;

	// メンバ
	private List<SpineUnit> partyUnits = new List<SpineUnit>();

	/// <summary>
	/// Makes SetupBeforeFirstChangePage run its body once per instance.
	/// </summary>
	private bool doneSetupBeforeFirstChangePage;

	///////////////////////////////////////////////////////////////////////////

	public class PageEvent : IPageEvent
	{
		private enum Type
		{
			StartPageEvent,
		};

		/// <summary>
		/// Wraps another page event that OnActive posts on the next frame once the first load
		/// finishes.
		/// </summary>
		private PageEvent(Type type, IPageEvent startPageEvent)
		{
			this.type = type;
			StartPageEvent = startPageEvent;
		}

		private Type type { get; set; }

		public bool IsStartPageEvent
		{
			get {
				return type == Type.StartPageEvent;
			}
		}

		public IPageEvent StartPageEvent { get; private set; }

		/// <summary>
		/// A null inner event yields a null PageEvent, which OnActive treats the same as no event.
		/// </summary>
		public static PageEvent CreateForStartPageEvent(IPageEvent startPageEvent)
		{
			if (startPageEvent == null) {
				return null;
			}
			return new PageEvent(Type.StartPageEvent, startPageEvent);
		}
	}

	/// <summary>
	/// フッターの戻り先ページ(SetupHeaderFooter の backButtonToPage)
	/// </summary>
	public static class FooterTapTarget
	{
		/// <summary>
		/// Value for SetupHeaderFooter's backButtonToPage, which turns it into the back event
		/// {"change_page", value}.
		/// </summary>
		public const string MENU_FRIEND_TOP = "menu_friend_top";
	}

	/// <summary>
	/// Either a plain title or a title with element and rarity; SetupHeaderFooter picks the header
	/// call by whether ElemAndRarityOrNull is null.
	/// </summary>
	public class TitleSetting
	{
		private TitleSetting(string title, ElemAndRaritySetting elemAndRarity)
		{
			Title = title;
			ElemAndRarityOrNull = elemAndRarity;
		}

		public TitleSetting(string title) : this(title, (ElemAndRaritySetting)null)
		{
		}

		public TitleSetting(string title, ulong rarity, ElementType element, bool addGlowStar = false) : this(title, new ElemAndRaritySetting(rarity, element, addGlowStar))
		{
		}

		public string Title { get; private set; }

		public ElemAndRaritySetting ElemAndRarityOrNull { get; private set; }

		/// <summary>
		/// The key is localized at construction, so the setting holds the resolved text, not the
		/// key.
		/// </summary>
		public static TitleSetting Localize(string localizeKey)
		{
			return new TitleSetting(Localization.Get(localizeKey));
		}

		public class ElemAndRaritySetting
		{
			public ElemAndRaritySetting(ulong rarity, ElementType element, bool addGlowStar)
			{
				Rarity = rarity;
				Element = element;
				AddGlowStar = addGlowStar;
			}

			public ulong Rarity { get; private set; }

			public ElementType Element { get; private set; }

			public bool AddGlowStar { get; private set; }
		}
	}

	/// <summary>
	/// Holds either text or a button: the public constructor sets only the text, and Button sets
	/// only the button with null text.
	/// </summary>
	public class UpperRightAreaSetting
	{
		private UpperRightAreaSetting(string text, UIPageHeader.UpperRightAreaButtonSetting button)
		{
			TextOrNull = text;
			ButtonOrNull = button;
		}

		public UpperRightAreaSetting(string text) : this (text, (UIPageHeader.UpperRightAreaButtonSetting)null)
		{
		}

		public string TextOrNull { get; private set; }

		public UIPageHeader.UpperRightAreaButtonSetting ButtonOrNull { get; private set; }

		public static UpperRightAreaSetting Button(string label, Action onClick, string spriteName = null)
		{
			return new UpperRightAreaSetting(null, new UIPageHeader.UpperRightAreaButtonSetting(label, onClick, spriteName));
		}
	}

	///////////////////////////////////////////////////////////////////////////

	// プレイヤーのタップ時の反応
	private enum TapMotionType
	{
		/// <summary>
		/// These names reach HomeUnit.Touch as strings through ToString(), so renaming a member
		/// changes the motion that is requested.
		/// </summary>
		talk,
		anger,
		surprise,
		shy,
		sweet
	};

	// 反応条件
	private class MotionVoice
	{
		private VoiceType voiceType;
		private TapMotionType motionMale = TapMotionType.talk;
		private TapMotionType motionFemale = TapMotionType.talk;

		// 男女共通の場合はこちら
		public MotionVoice(VoiceType voice, TapMotionType motion)
		{
			voiceType = voice;
			motionMale = motion;
			motionFemale = motion;
		}

		// 男女で反応が違う場合はこちら
		public MotionVoice(VoiceType voice, TapMotionType motionMale, TapMotionType motionFemale)
		{
			voiceType = voice;
			this.motionMale = motionMale;
			this.motionFemale = motionFemale;
		}

		/// <summary>
		/// Any gender other than Man gets the female motion.
		/// </summary>
		public TapMotionType GetMotion(Characters.GenderType gender)
		{
			return gender == Characters.GenderType.Man ? motionMale : motionFemale;
		}

		public VoiceType GetVoice()
		{
			return voiceType;
		}
	}

	/// <summary>
	/// One entry is drawn per character tap, and its voice and motion are used together. For
	/// example, index 11 plays TapShy with shy for a male character and sweet otherwise.
	/// </summary>
	private static readonly MotionVoice[] motionVoicePairs = new MotionVoice[] {
		new MotionVoice(VoiceType.Conversation1,	TapMotionType.talk),
		new MotionVoice(VoiceType.Conversation2,	TapMotionType.talk),
		new MotionVoice(VoiceType.Conversation3,	TapMotionType.talk),
		new MotionVoice(VoiceType.Conversation4,	TapMotionType.talk),
		new MotionVoice(VoiceType.Service1,			TapMotionType.talk),
		new MotionVoice(VoiceType.Service2,			TapMotionType.talk),
		new MotionVoice(VoiceType.Service3,			TapMotionType.talk),
		new MotionVoice(VoiceType.Service4,			TapMotionType.talk),
		new MotionVoice(VoiceType.TapGlad,			TapMotionType.talk),
		new MotionVoice(VoiceType.TapAngly,			TapMotionType.anger),
		new MotionVoice(VoiceType.TapSurprise,		TapMotionType.surprise),
		new MotionVoice(VoiceType.TapShy,			TapMotionType.shy, TapMotionType.sweet),
		new MotionVoice(VoiceType.TapPleasure,		TapMotionType.shy, TapMotionType.sweet),
		new MotionVoice(VoiceType.TapPleasure2,		TapMotionType.shy, TapMotionType.sweet),
	};

	///////////////////////////////////////////////////////////////////////////

	// アウェイク
	private void Awake()
	{
		// The home space entry uses the same string as both its key and its load path.
		items = new ResMng.Item[]{
			new ResMng.Item(RES_KEY_UI,		"PageHome/UIPageHomeRoot"),
			new ResMng.Item(RES_KEY_UI_HEADER_AND_FOOTER, "PageHome/UIPageHeaderAndFooter"),
			new ResMng.Item(RES_KEY_BG,		"backgrounds/bg_blur"),
			new ResMng.Item(RES_KEY_HOMESPACE,		RES_KEY_HOMESPACE),
		};

		// NewsListCtrl on the same GameObject, used to open the announcement dialog when a banner
		// is tapped.
		newsCtrl = GetComponent<NewsListCtrl>();
	}

	// アップデート
	void Update()
	{
		// Header labels are refreshed every frame from the user model instead of on change.
		if (uiHeader) {
			UserModel userModel = Main.Model.User;
			Players player = userModel.Player;
			uiHeader.UpdateLabel(player.Rank(), player.Name(), player.Gold(), player.PurchasedCoin());
		}

		if (cameraAction) {
			// Gravity x drives yaw only while cameraAction is set, which OnDeactive clears along
			// with disabling the gyro.
			var grav = Input.gyro.gravity;
			cameraAction.Yaw(grav.x);
		}

		// Unity reports the Android back key as Escape.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			PushAndroidBackButton();
		}
	}

	// ページ遷移を一度でも行うのに先立って実行しなければならないセットアップ。
	public void SetupBeforeFirstChangePage()
	{
		// The flag is set before the work, so a repeat call returns at once.
		if (doneSetupBeforeFirstChangePage) {
			return;
		}
		doneSetupBeforeFirstChangePage = true;

		UIDialogProcess.Create(Main.Res);

		AudioPlayer.GetInstance().UnloadAllBGM();
	}

	/**
	 * ページ表示時処理
	 * @param oldCtrl = 前ページのクラスデータ
	 * @param pageEvent = パラメータ
	 */
	override public void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		var homeEvent = pageEvent as PageEvent;

		// Paired with the disable in OnDeactive so gyro input is read only while home is shown.
		Input.gyro.enabled = true;

		AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);

		// カメラ演出をセット
		cameraAction = Main.Cam.SetAction<HomeCameraAction>();

		// Fast path when all four resources are still held; it relies on uiHome and homeSpace
		// surviving from an earlier load, and it does not forward a StartPageEvent.
		if (Main.Res.ContainsKey(items)) {
			uiHome.gameObject.SetActive(true);
			uiHome.SetClanBadge(Main.Model.Clan.ShowNotification);
			homeSpace.gameObject.SetActive(true);

			FetchAnnouncements();
			FetchPlayerStatus();
			FetchClan();

			//# 背景表示
			Main.SetBG(RES_KEY_BG);

			Main.PageUnlock(true);

			// With force false, LoadUnits returns at once if units already exist.
			LoadUnits(false, () => {
			});

			// A tutorial-clear dialog takes precedence; the multi button is masked only when none
			// was shown.
			if (!Main.Tutorial.DisplayTutorialClearDialogIfNeeded()) {
				if (pageEvent != null && ArgsPageEventParser.Parse(pageEvent, TUTORIAL_MASK_MULTI_PAGE_EVENT_ARG)) {
					MaskFooterMultiButton();
				}
			}
		} else {
			// First-load path: everything below runs only after Main.Res finishes loading the
			// items.
			System.Action loadCallBack = () => {
				//# ホーム画面生成
				uiHome = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageHome>();
				uiHome.Setup(() => {
					//# クエトリ
					Main.ChangePage<MissionCtrl>(null, true);
				}, () => {
					Main.ChangePage<RankingCtrl>(new RankingCtrl.PageEvent ("home"), true);
				}, () => {
					Main.ChangePage<NewsListCtrl>(new NewsListCtrl.PageEvent ("home"), true);
				}, () => {
					Main.ChangePage<ClanLobbyCtrl>(null, true);
				});

				//# ヘッダーフッター設定
				uiHome.SetClanBadge(Main.Model.Clan.ShowNotification);
				GameObject headerAndFooter = Main.Res.CreateUI(RES_KEY_UI_HEADER_AND_FOOTER, true);
				uiHeader = headerAndFooter.GetComponentInChildren<UIPageHeader>();
				uiHeader.OnShopButtonClick = () => {
					Main.ChangePage<ShopCtrl>(new ShopCtrl.PageEvent ("home"), true);
				};
				uiFooter = headerAndFooter.GetComponentInChildren<UIPageFooter>();
				headerAndFooterPanel = headerAndFooter.GetComponent<UIPanel>();
				// Marks home as the active footer tab.
				uiFooter.ChangeActive(typeof(HomeCtrl));
				// The multi button is enabled only once the DisplayedMultiQuest tutorial step is
				// cleared.
				uiFooter.IsEnableMultiButton = Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest);

				homeSpace = U.Instantiate(Main.Res.Get(RES_KEY_HOMESPACE)).GetComponent<HomeSpace>();
				homeSpace.gameObject.SetActive(true);
				// Callbacks for the quest globe (solo normal world quests), the present box, and a
				// party unit tap (random voice and motion).
				homeSpace.Setup(
					() => {
						AudioPlayer.GetInstance().PlaySE(SeType.SePushButton);
						Main.Pages.QuestCtrl.SelectedWorldType = Worlds.Type.NormalSolo;
						Main.ChangePage<QuestCtrl>(null, true);
						return;
				} , () => {
						AudioPlayer.GetInstance().PlaySE(SeType.SePushButton);
						Main.ChangePage<PresentBoxListCtrl>(null, true);
						return;
				} , (HomeUnit homeUnit) => {
						// The integer overload of Random.Range excludes the upper bound, so with
						// 14 entries the index is 0 to 13.
						int index = UnityEngine.Random.Range(0, motionVoicePairs.Length);
						AudioPlayer.GetInstance().PlayVoice(homeUnit.CharaID, motionVoicePairs[index].GetVoice());
						homeUnit.Touch(motionVoicePairs[index].GetMotion(homeUnit.GenderType).ToString());

						TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TapHomeCharacter);
				});

				// 共用パーツ事前フェッチ
				FetchPlayerStatus();
				FetchAnnouncements();
				FetchClan();

				// Home shows no title, and it shows header and footer without a back button.
				SetupTitle(false, null);
				SetupHeaderFooter(true, true, false);

				//# 背景表示
				Main.SetBG(RES_KEY_BG);

				// Force rebuild; the callback decides whether to jump straight to a requested
				// page.
				LoadUnits(true, () => {
					UIDialogProcess.Delete();
					// With a start event the tutorial dialog and mask are skipped, and the wrapped
					// event is posted on the next frame.
					if (homeEvent != null && homeEvent.IsStartPageEvent) {
						Main.PageUnlock(false);
						MainCtrl.PostEventsOnNextFrame(homeEvent.StartPageEvent);
					} else {
						Main.PageUnlock(true);
						if (!Main.Tutorial.DisplayTutorialClearDialogIfNeeded()) {
							if (pageEvent != null && ArgsPageEventParser.Parse(pageEvent, TUTORIAL_MASK_MULTI_PAGE_EVENT_ARG)) {
								MaskFooterMultiButton();
							}
						}
					}
				});
			};

			Main.Res.Load(items, loadCallBack);
		}

		// Runs on both the fast and the first-load path.
		TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.Home);
	}

	/**
	 * ページ破棄時処理
	 * @param newCtrl = 次ページクラス
	 */
	override public void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// The page is hidden, not destroyed, so a later OnActive can take the fast path; OnChange
		// frees it only for battle.
		Input.gyro.enabled = false;

		if (uiHome) {
			uiHome.gameObject.SetActive(false);
			uiHome.uiBanner.CleanupBanners(false);
		}
		if (homeSpace) {
			homeSpace.HidePresentBadge();
			homeSpace.gameObject.SetActive(false);
		}

		// Clearing this stops Update, OnDrag and OnDragEnd from moving the camera.
		cameraAction = null;
		
		// Removes any mask set by MaskFooterMultiButton or MaskHeaderRightAreaButton.
		Main.Tutorial.UnMaskPage();
	}

	// ページの表示・破棄切り替わり完了後処理
	override public void OnChange(Type oldCtrl, Type newCtrl)
	{
		base.OnChange(oldCtrl, newCtrl);

		// Only a move to BattleCtrl frees the home objects; every other page keeps them for a
		// quick return.
		bool battleMode = (newCtrl == typeof(BattleCtrl));

		if (battleMode) {
			if (uiHome) {
				Main.Res.DestroyUI(RES_KEY_UI);
			}
			Main.Res.Unload(RES_KEY_BG);
			Main.Res.Unload(RES_KEY_HOMESPACE);

			// Units are destroyed before homeSpace, which also holds them as children.
			DestroyPartyUnits();

			if (homeSpace) {
				Destroy(homeSpace.gameObject);
			}
		}

		// Runs for every transition, so the header and footer follow each new page.
		SetHeaderFooterVisibleOnChange(battleMode, newCtrl);
	}

	private void SetHeaderFooterVisibleOnChange(bool battleMode, Type newCtrl)
	{
		if (uiHeader) {
			uiHeader.gameObject.SetActive(!battleMode);
			// The upper-right area is cleared on every page change so content from the previous
			// page does not carry over; the new page can set it again through SetupHeaderFooter.
			uiHeader.SetupUpperRightAreaText(null);
			uiHeader.SetupUpperRightAreaButton(null);

			SetupTitle(newCtrl);
		}
		if (uiFooter) {
			uiFooter.ChangeActive(newCtrl);
			uiFooter.gameObject.SetActive(!battleMode);
			uiFooter.IsEnableMultiButton = Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest);
		}
	}

	private void SetFooterVisible(bool footer, bool back)
	{
		if (uiFooter) {
			uiFooter.SetVisible(footer, back);
		}
	}

	/// <summary>
	/// Does nothing until the header exists. A null title leaves the current title unchanged, and
	/// with neither back option given the previous back event stays.
	/// </summary>
	public void SetupHeaderFooter(bool showHeader, bool showFooter, bool showBack, bool UNUSE = false, TitleSetting titleOrNull = null, string backButtonToPage = null, string[] backButtonArgs = null, UpperRightAreaSetting upperRightArea = null)
	{
		if (!uiHeader) {
			return;
		}

		if (titleOrNull != null) {
			if (titleOrNull.ElemAndRarityOrNull == null) {
				SetupTitle(true, titleOrNull.Title);
			} else {
				var set = titleOrNull.ElemAndRarityOrNull;
				uiHeader.ShowTitleWithElemAndRarity(titleOrNull.Title, set.Rarity, set.Element, set.AddGlowStar);
			}
		}

		// At most one back option may be given, otherwise it throws. For example, backButtonToPage
		// "menu_friend_top" becomes {"change_page", "menu_friend_top"}.
		if (backButtonToPage != null && backButtonArgs != null) {
			throw new ArgumentException("backButtonToPage と backButtonArgs はどちらかだけ指定すること。");
		} else if (backButtonToPage != null) {
			uiFooter.SetBackEvent(new string[] {"change_page", backButtonToPage});
		} else if (backButtonArgs != null) {
			uiFooter.SetBackEvent(backButtonArgs);
		}

		// The upper-right area is reset on each call, so passing null clears both its text and its
		// button.
		uiHeader.SetupUpperRightAreaText(upperRightArea == null ? null : upperRightArea.TextOrNull);
		uiHeader.SetupUpperRightAreaButton(upperRightArea == null ? null : upperRightArea.ButtonOrNull);

		uiHeader.SetVisible(showHeader);

		SetFooterVisible(showFooter, showBack);
	}

	private void SetupTitle(Type newCtrl)
	{
		var titleOrNull = GetPageTitleOrNull(newCtrl);
		SetupTitle(titleOrNull != null, titleOrNull);
	}

	/// <summary>
	/// Matches on Type.ToString(); for example typeof(ShopCtrl) gives DIC_TITLE_SHOP. Unlisted
	/// controllers, HomeCtrl included, give null, and the title is then hidden.
	/// </summary>
	private static string GetPageTitleOrNull(Type newCtrl)
	{
		string titleKey = null;
		switch (newCtrl.ToString()) {
			case "PartyCtrl":
				titleKey = "DIC_TITLE_PARTY";
				break;
			case "ItemEvolutionListCtrl":
				titleKey = "DIC_TITLE_ITEM_EVOLUTION_LIST";
				break;
			case "ShopCtrl":
				titleKey = "DIC_TITLE_SHOP";
				break;
			case "NewsListCtrl":
				titleKey = "DIC_TITLE_NEWS";
				break;
			case "MissionCtrl":
				titleKey = "DIC_TITLE_MISSION";
				break;
			case "PresentBoxListCtrl":
				titleKey = "DIC_TITLE_PRESENT";
				break;
			case "UnitListCtrl":
				titleKey = "DIC_TITLE_CHARACTER_LIST";
				break;
			case "BlockListCtrl":
				titleKey = "DIC_TITLE_BLOCK_LIST";
				break;
			case "RankingCtrl":
				titleKey = "DIC_TITLE_RANKING";
				break;
		}
		if (titleKey == null) {
			return null;
		}
		return Localization.Get(titleKey);
	}

	public void SetupTitle(bool visible, string title)
	{
		if (!uiHeader) {
			return;
		}
		if (visible) {
			uiHeader.ShowTitle(title);
		} else {
			uiHeader.HideTitle();
		}
	}

	public void AddUpperRightAreaCustomContent(UIWidget customContent)
	{
		if (!uiHeader) {
			return;
		}
		uiHeader.AddUpperRightAreaCustomContent(customContent);
	}

	// ユニット読み込み
	private void LoadUnits(bool force, Action callback)
	{
		// With force false and units already present, the callback runs at once with no progress
		// dialog.
		if (force == false && 0 < partyUnits.Count) {
			callback();
			return;
		}

		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));

		// Old units go first so the list holds only the current party.
		DestroyPartyUnits();

		PlayerUnits[] units = Main.Model.User.GetSelectedPartiesSortUnits();

		// ホームにはメインパーティしか表示しない
		for (int i = 0; i < units.Length; ++i) {
			// A per-iteration copy so each asynchronous callback places its unit at its own index.
			int indexforCapture = i;
			PlayerUnits pu = units[i];
			ulong characterId = pu.CharacterId ();
			// The slot-1 weapon's inventory entry supplies the animation type and the equipment id
			// for the asset name, together with the looks armor id.
			PlayerUnitEquipments equipment = Main.Model.User.GetPlayerUnitEquipment(pu.Id(), Equipments.EquipmentType.Weapon /*武器*/, 1);
			EquipmentInventory equipmentInventory = Main.Model.User.GetEquipmentInventory(equipment.StockEquipmentId());
			ulong looksArmorId = Main.Model.User.GetPlayerUnitLooksArmorID(pu.Id());
			ulong equipmentId = equipmentInventory.EquipmentId();
			var info = new SpineHelper.UnitData(UnitCtrl.CreateMotionType (UnitCtrl.MotionPackType.Basic, equipmentInventory.AnimationType), pu.Character.BustSize(), UnitCtrl.CreateAssetName(characterId, looksArmorId, equipmentId));
			Main.Unit.CreateSpineUnit(info, spineUnit => {
				// A creation that finishes after homeSpace is destroyed is not added to the list.
				if (!homeSpace) { // 呼ばれた時点ですでに遷移が終わっていた場合
					return;
				}
				// Temporary parent; SetSpineUnit then re-parents the unit under its placeholder.
				spineUnit.gameObject.transform.parent = homeSpace.gameObject.transform;

				var unitData = spineUnit.gameObject.AddComponent<UnitData>();
				var character = Main.Model.Mst.GetCharacter(characterId);
				unitData.charaID = characterId;
				unitData.gender = character.Gender;

				var homeUnit = spineUnit.gameObject.AddComponent<HomeUnit>();
				homeUnit.Init(unitData.charaID, unitData.gender);

				homeSpace.SetSpineUnit(indexforCapture, spineUnit);

				// リストに格納
				partyUnits.Add(spineUnit);

				// 作成し終わったら実行
				if (partyUnits.Count == units.Length) {
					UIDialogProcess.Delete();
					callback();
				}
			});
		}
	}

	/// <summary>
	/// Clears the list too, so a later LoadUnits with force false rebuilds the units.
	/// </summary>
	public void DestroyPartyUnits()
	{
		foreach (SpineUnit partyUnit in partyUnits) {
			Destroy(partyUnit.gameObject);
		}
		partyUnits.Clear();
	}

	void OnTap (TapGesture g)
	{
		// Taps reach the 3D space only while it is shown.
		if (homeSpace == null || !homeSpace.gameObject.activeInHierarchy) {
			return;
		}
		homeSpace.OnTap(g);
	}

	void OnDrag(Vector2 delta)
	{
		if (cameraAction) {
			// Horizontal drag is negated for yaw; vertical drag is passed to pitch unchanged.
			cameraAction.Yaw(-delta.x, true);
			cameraAction.Pitch(delta.y, true);
		}
	}

	void OnDragEnd()
	{
		if (cameraAction) {
			cameraAction.Init();
		}
	}

	private void FetchPlayerStatus()
	{
		Main.Model.PlayerStatus.FetchPlayerStatus((presentCount, missionIncentiveCount) =>
		{
			// Each fetch checks isActive because its response can arrive after the page is left.
			if (!isActive) {
				return;
			}

			homeSpace.SetPresentBadge(presentCount);

			uiHome.SetMissionBadge(missionIncentiveCount);
		});
	}

	private void FetchAnnouncements()
	{
		var model = Main.Model.Announcements;
		// Errors are ignored; the badges and banners keep their previous state.
		var error = new Action<Stylish.Error>((Stylish.Error _error) => { /* noop */ });
		model.FetchAnnouncements((IEnumerable<Announcements> _announcements) => {
			if (!isActive) {
				return;
			}

			var li = _announcements.ToList();

			long lastNewsCheck = AnnouncementsModel.GetLastNewsViewedTime();
			// News counts as unread if any announcement started or was updated after the last
			// view. For example, with the last view at 1000, an item updated at 1200 counts.
			bool isUnreadNews = li.Any(x => lastNewsCheck < x.StartsAt() || lastNewsCheck < x.UpdatedAt());
			uiHome.SetNewsBadge(isUnreadNews);

			// The badge considers every announcement, but only those marked for home become
			// banners.
			var displayAnnouncements = li.Where(x => x.IsDisplayHome()).ToList();

			uiHome.SetupBanner(Main.Model.StaticDataUrl, displayAnnouncements, (Announcements selectedAnnouncements) => {
				newsCtrl.ShowAnnouncementsDialog(selectedAnnouncements, null);

				TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.TapHomeBanner, selectedAnnouncements.Id());
			}, OnDrag, OnDragEnd);
		}, error);
	}

	private void FetchClan()
	{
		var model = Main.Model.Clan;
		var error = new Action<Stylish.Error>((Stylish.Error _error) => { /* noop */ });
		model.Sync(() => {
			if (!isActive) {
				return;
			}
			uiHome.SetClanBadge(Main.Model.Clan.ShowNotification);
		}, onFail:error);
	}

	/// <summary>
	/// When home is the active controller, back restarts the application and reports that it was
	/// handled.
	/// </summary>
	public bool OnBackKeyPressed()
	{
		Main.RestartApplication();
		return true;
	}

	private void PushAndroidBackButton()
	{
		// If any dialogs exist, each gets the back key and nothing else reacts.
		UIDialogBase[] dialogs = GameObject.FindObjectsOfType<UIDialogBase>();
		if (dialogs != null && 0 < dialogs.Length) {
			foreach (var dialog in dialogs) {
				dialog.OnBackKeyPressed();
			}
			return;
		} else {
			if (Main.Scenario.OnBackKeyPressed()) {
				return;
			}
			// Next in line are the scenario, then the active controller, then the footer.
			IBackKeyEventReceiver receiver = Main.ActiveCtrl as IBackKeyEventReceiver;
			if (receiver != null && receiver.OnBackKeyPressed()) {
				return;
			} else if (IsFooterTabActive()) {
				if (uiFooter.IsBackVisible) {
					uiFooter.ClickBackButton();
				} else {
					Main.ChangePage<HomeCtrl>(null, true);
				}
				return;
			} else {
				return;
			}
		}
	}

	public bool IsFooterTabActive()
	{
		if (!uiFooter) {
			return false;
		}
		// Checks activeSelf, the footer's own flag, not activeInHierarchy.
		if (!uiFooter.gameObject.activeSelf) {
			return false;
		}

		return true;
	}

	public bool IsShowingDialog()
	{
		UIDialogBase[] dialogs = GameObject.FindObjectsOfType<UIDialogBase>();
		return 0 < dialogs.Length;
	}

	public void MaskHeaderRightAreaButton()
	{
		Main.Tutorial.MaskPage(uiHeader.UpperRightAreaButtonParent.GetComponent<UIWidget>());
	}

	public void MaskFooterMultiButton()
	{
		Main.Tutorial.MaskPage(uiFooter.MultiButton.GetComponent<UIWidget>());
		// Re-applies the tutorial-based enabled state after the footer button is masked.
		uiFooter.IsEnableMultiButton = Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest);
	}
} // クラス終端

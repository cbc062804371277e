/*
 * Runs the multiplayer room-type page. Once its UI and background load, it does one of two things:
 * it shows a lock dialog that sends the player home, or it wires the three room buttons, requests
 * banners and spawns a reception character. That character's voice and greeting animation decide
 * when the buttons appear and when the page unlocks. The UI is created inactive and is only
 * switched on from the character's creation callback, so input waits for the character. Leaving
 * the page drops the UI reference, unloads resources and destroys the character, which is why the
 * announcement callback checks isActive before touching the UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Stylish;

public class MultiRoomTypeSelectCtrl : BasePageCtrl {

	private const string RES_KEY_UI = "ui_multi_room_type_select";
	private const string RES_KEY_BG = "bg_multi_room_type_select";

	private const string SPINE_ANIM_GREETING = "hello";
	private const string SPINE_ANIM_BREATH = "breath";

	private const float RECEPTION_GIRL_FADE_TIME = 0.3f;
	private static readonly Vector3 RECEPTION_GIRL_POS = new Vector3( 0F, -0.9F, -5F );
	private const string RECEPTION_GIRL_BUNDLE_KEY = "multi_reception_girl";
	private const string RECEPTION_GIRL_PREFAB_NAME = "character";
	private const ulong RECEPTION_GIRL_VOICE_CHARA_ID = 1006UL;

	private ResMng.Item[] items;
	private UIPageMultiRoomTypeSelect ui;

	/// <summary>
	/// Pool for the random voice on later visits. Random.Range with int bounds excludes the upper
	/// bound, so indices 0 to 7 cover all eight entries.
	/// </summary>
	private static readonly VoiceType[] voiceTypes = new VoiceType[] {
		VoiceType.Conversation1,
		VoiceType.Conversation2,
		VoiceType.Conversation3,
		VoiceType.Conversation4,
		VoiceType.Glad,
		VoiceType.VeryGlad,
		VoiceType.TapGlad,
		VoiceType.BattleStartFiresWave,
	};

	private NewsListCtrl newsCtrl;

	private SpineUnit receptionGirl;
	/// <summary>
	/// Starts true for each controller instance and is cleared once the first greeting starts.
	/// PlayReceptionGirlVoice reads it, so it must still be true when that call is made.
	/// </summary>
	private bool isFirstShowAfterAppLaunch = true; //受付嬢様初回登場演出で使うフラグ


	private void Awake() {
		this.items = new ResMng.Item[] {
			new ResMng.Item( RES_KEY_UI, "PageMultiRoomTypeSelect/UIPageMultiRoomTypeSelectRoot" ),
			new ResMng.Item( RES_KEY_BG, "Backgrounds/bg_home" ),
		};
	}

	public override void OnActive( Type oldCtrl, IPageEvent pageEvent ) {
		base.OnActive( oldCtrl, pageEvent );
		AudioPlayer.GetInstance().PlayBGM( BgmType.BgmMyPage );
		Main.Cam.SetAction<HomeCameraAction>();
		Main.Res.Load( this.items, () => {
			this.ui = Main.Res.CreateUI( RES_KEY_UI ).GetComponent<UIPageMultiRoomTypeSelect>();
			// Kept hidden so the buttons cannot be tapped until the reception character has
			// appeared in SetupUi.
			this.ui.gameObject.SetActive( false );

			// When multi quests are locked, none of the page setup runs and the background is not
			// set; the lock dialog's button unlocks the page and returns home.
			if( !Main.Model.Quest.CanDisplayMultiQuest() ) {
				ShowMultiQuestLockDialog();
			} else {
				this.SetupUi();
				this.FetchAnnouncements();
				Main.SetBG( RES_KEY_BG );
			}
		});
	}

	public override void OnDeactive( Type newCtrl ) {
		base.OnDeactive( newCtrl );

		// Cleared before the UI object is destroyed, so this controller holds no reference to it
		// after leaving.
		this.ui = null;
		Main.Res.DestroyUI( RES_KEY_UI );
		Main.Res.Unload( RES_KEY_BG );

		DestroyReceptionGirl();
	}

	private void SetupUi() {
		HomeCtrl homeCtrl = Main.Pages.HomeCtrl;
		homeCtrl.SetupHeaderFooter(
			showHeader: true,
			showFooter: true,
			showBack: false,
			UNUSE: false,
			titleOrNull: new HomeCtrl.TitleSetting( Localization.Get( "DIC_HEADER_TITLE_MULTI_TOP" ) )
		);
		this.ui.Setup(
			OnRoomCreateClick,
			OnRoomSearchClick,
			OnAutoJoinClick
		);

		//受付嬢の生成と初回再生
		CreateReceptionGirl( () => {

			//生成直後はまずブレスモーションになるようにする
			receptionGirl.SetDefaultAnimation( SPINE_ANIM_BREATH ); 

			//アプリ起動後、マルチルーム画面が始めて表示された時のみ、挨拶モーション再生 + 音量フルボイス再生 + ページ遷移ボタン押下可能、とする
			if( this.isFirstShowAfterAppLaunch ) {

				PlayReceptionGirlVoice();
				// On the first show the UI is enabled and the page unlocked only in the greeting's
				// completion callback, so the greeting plays out before any button can be pressed.
				receptionGirl.SetAnimation( SPINE_ANIM_GREETING, false, () => {
					this.ui.gameObject.SetActive( true ); //ボタン押下可能
					Main.PageUnlock();

					ShowTapjoyContents(); //受付嬢初登場演出中はタップジョイの画面を表示しない
				});

				// Runs right after the animation starts, not in its completion callback; the voice
				// was already chosen while the flag was still true.
				this.isFirstShowAfterAppLaunch = false; //初回登場扱い終了

			} else {

				//2回目以降は上記の演出はない。直ぐにブレスモーションに戻り残りの処理を実施。
				PlayReceptionGirlVoice();
				// The greeting is started without a completion callback, so the buttons become
				// usable at once while it plays.
				receptionGirl.SetAnimation( SPINE_ANIM_GREETING, false );

				this.ui.gameObject.SetActive( true ); //ボタン押下可能
				Main.PageUnlock();

				ShowTapjoyContents();
			}
		} );

		// Called on every successful setup, without waiting for the character to load.
		Main.Model.MissionComplete.CompleteTutorialMission(TutorialMissionType.QuestMulti);
	}

	private void FetchAnnouncements() {
		AnnouncementsModel model = Main.Model.Announcements;
		// Failures are swallowed: the banner is simply left unset and no error dialog appears.
		Action<Stylish.Error> handleError = ( Stylish.Error error ) => {};
		model.FetchAnnouncements( ( IEnumerable<Announcements> announcements ) => {
			// The fetch may finish after the player has left the page, when ui is already null, so
			// the result is dropped.
			if( !this.isActive ) {
				return;
			}
			List<Announcements> filteredAnnouncements = announcements.Where( x => {
				return x.IsDisplayMulti();
			}).ToList();
			this.ui.SetupBanner( Main.Model.StaticDataUrl, filteredAnnouncements, this.OnBannerClick );
		}, handleError );
	}

	private void PlayReceptionGirlVoice() {

		//アプリ起動後、マルチルーム画面が始めて表示された時のみ、フルボイスを鳴らす
		VoiceType voiceID = ( ( this.isFirstShowAfterAppLaunch == true ) ? VoiceType.Conversation5 : voiceTypes[UnityEngine.Random.Range( 0, voiceTypes.Length )] );
		AudioPlayer.GetInstance().LoadVoice( RECEPTION_GIRL_VOICE_CHARA_ID, () => {
			AudioPlayer.GetInstance().PlayVoice( RECEPTION_GIRL_VOICE_CHARA_ID, voiceID );
		}, null );
	}

	private void ShowTapjoyContents() {
		TapjoyHelper.ShowContentOnlyOnce( TapjoyHelper.PlacementType.HelpQuestMulti );
		TapjoyHelper.ShowContent( TapjoyHelper.PlacementType.QuestMulti );
	}

	private void OnRoomCreateClick() {
		FadeOutReceptionGirl();
		Main.ChangePage<MultiQuestListCtrl>(
			new MultiQuestListCtrl.PageEvent( false ),
			true
		);
	}

	private void OnRoomSearchClick() {
		FadeOutReceptionGirl();
		Main.ChangePage<MultiRoomSearchCtrl>(
			null,
			true
		);
	}

	private void OnAutoJoinClick() {
		FadeOutReceptionGirl();
		Main.ChangePage<MultiQuestListCtrl>(
			new MultiQuestListCtrl.PageEvent( true ),
			true
		);
	}

	private void OnBannerClick( Announcements announcement ) {
		// Finds the news controller on this same GameObject on first use and caches it, so banner
		// taps reuse its detail-dialog flow.
		this.newsCtrl = this.newsCtrl ?? GetComponent<NewsListCtrl>();
		this.newsCtrl.ShowAnnouncementsDialog( announcement );
		
		TapjoyHelper.TrackEventWithCustomId( TapjoyHelper.TrackEventType.TapMultiBanner, announcement.Id() );
	}

	//受付嬢生成
	private void CreateReceptionGirl( Action onCreate ) {
		Main.Res.Bundle.Load( RECEPTION_GIRL_BUNDLE_KEY, ( a ) => {
			this.receptionGirl = U.Instantiate( a.Load( RECEPTION_GIRL_PREFAB_NAME ) ).AddOrGetComponent<SpineUnit>();
			// The bundle is unloaded only after the prefab has been instantiated; the new object
			// is then placed at RECEPTION_GIRL_POS on the BG layer before onCreate runs.
			Main.Res.Bundle.Unload( RECEPTION_GIRL_BUNDLE_KEY );
			this.receptionGirl.transform.localPosition = RECEPTION_GIRL_POS;
			this.receptionGirl.gameObject.layer = LayerType.BG.GetIndex();
			onCreate();
		}, null );
	}

	//受付嬢解放
	private void DestroyReceptionGirl() {
		// Unity's bool check also treats an already destroyed object as absent, so repeated calls
		// do nothing.
		if( this.receptionGirl ) {
			this.receptionGirl.StopAllCoroutines();
			GameObject.Destroy( this.receptionGirl.gameObject );
			this.receptionGirl = null;
		}
	}

	//受付嬢フェードアウト
	private void FadeOutReceptionGirl() {
		// Starts the fade as the page change is requested; the object itself is destroyed later in
		// OnDeactive.
		this.receptionGirl.Fade( RECEPTION_GIRL_FADE_TIME, false );
	}


	//マルチクエストロックダイアログ表示後、ホーム画面に遷移する処理を記述する
	public void ShowMultiQuestLockDialog() {

		UIDialog dialog = UIDialog.Create( Main.Res, UIDialog.DialogType.Single );
		dialog.Setup( Localization.Get( "DIC_TUTORIAL_LOCK_DIALOG_MULTI_QUEST_TITLE" ), //マルチクエストロックダイアログ用テキスト
		              Localization.Get( "DIC_TUTORIAL_LOCK_DIALOG_MULTI_QUEST_MESSAGE" ),
				      ( UIDialog.ButtonType buttonType ) => {
					// Unlocks with false and then switches to home, whichever button is pressed.
					Main.PageUnlock(false);
					Main.ChangePage<HomeCtrl>();
		              } 
		);
	}

}

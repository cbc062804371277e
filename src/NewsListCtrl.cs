/*
 * Shows the news page. After its UI prefab loads, it fetches announcements behind a process dialog
 * and marks each one as new, updated or unchanged against the last saved view time. It then saves
 * the newest time and builds the list. Tapping a row opens a detail dialog, first downloading the
 * detail image when the announcement has one, and the dialog's action button can jump to another
 * page. ShowAnnouncementsDialog is public and is also called by MultiRoomTypeSelectCtrl through
 * the same GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsListCtrl : BasePageCtrl {
	private const string RES_KEY_UI = "ui_news_list";
	private const int TIME_OUT = 10;

	/// <summary>
	/// Carries the page name that the header's back button should return to.
	/// </summary>
	public class PageEvent : IPageEvent {
		public PageEvent( string backPage ) {
			this.BackPage = backPage;
		}

		public string BackPage { get; private set; }
	}

	private ResMng.Item[] items;

	private string backPage;

	private void Awake() {
		this.items = new ResMng.Item[] {
			new ResMng.Item( RES_KEY_UI, "PageNewsList/UIPageNewsListRoot" ),
		};
	}

	public override void OnActive( Type oldCtrl, IPageEvent pageEvent ) {
		base.OnActive( oldCtrl, pageEvent );

		var p = pageEvent as PageEvent;
		// Without a PageEvent, the back page from the previous activation is kept.
		if( p != null ) {
			this.backPage = p.BackPage;
		}

		var titleSetting = new HomeCtrl.TitleSetting( Localization.Get( "DIC_HEADER_TITLE_NEWS" ) );

		string backTransitionTo = this.backPage;
		Main.Pages.HomeCtrl.SetupHeaderFooter( true, true, true, false, titleSetting, backTransitionTo );

		// The process dialog is removed in both the success and the error callback.
		UIDialogProcess.Create( Main.Res );
		Main.Res.Load( this.items, () => {

			AnnouncementsModel model = Main.Model.Announcements;
			Action<Stylish.Error> handleError = ( Stylish.Error error ) => {
				UIDialogProcess.Delete();
				Main.Error.ShowError( error );
			};
			model.FetchAnnouncements( ( IEnumerable<Announcements> announcements ) => {
				UIDialogProcess.Delete();
				this.SetupBanner( announcements );
			}, handleError );
			// Unlocks right after the request is sent, not when it returns.
			Main.PageUnlock();
		} );
	}

	public override void OnDeactive( Type newCtrl ) {
		base.OnDeactive( newCtrl );

		Main.Res.DestroyUI( RES_KEY_UI );
	}

	public void ShowAnnouncementsDialog( Announcements announcements, Action onClose = null ) {
		string static_data_url = Main.Model.StaticDataUrl;

		TapjoyHelper.TrackEventWithCustomId( TapjoyHelper.TrackEventType.ShowAnnouncementDialog, announcements.Id() );

		if( !announcements.IsDetailImage() ) {
			this.SetupAnnouncementsDialog( announcements, null, onClose );
		} else {
			UIDialogProcess.Create( Main.Res );
			// The download is tied to this GameObject. The process dialog covers the wait and is
			// removed before the detail dialog opens.
			Downloader.FetchAnnouncementsTexture( this.gameObject, static_data_url, AnnouncementsType.Detail, announcements, ( texture ) => {
				UIDialogProcess.Delete();
				this.SetupAnnouncementsDialog( announcements, texture, onClose );
			} );
		}
	}

	private void SetupAnnouncementsDialog( Announcements announcements, Texture detailImage, Action onClose = null ) {
		var dialog = UIDialogNewsDetail.Create( Main.Res );
		dialog.Set(
			announcements.Title(),
			detailImage,
			announcements.Content(),
			announcements.GetTransitionText(),
			() => {
				if( onClose != null ) {
					onClose();
				}
			},
			() => {
				if( onClose != null ) {
					onClose();
				}

				switch( announcements.TransitionTo ) {
					case Announcements.Types.TransitionTo.Multi:
						Main.ChangePage<MultiRoomTypeSelectCtrl>( null, true );
						break;
					case Announcements.Types.TransitionTo.EventQuest:
						// The quest controller lives on this same GameObject; its view mode and
						// world are set before ChangePage so it opens on the event chapter list.
						var questCtrl = GetComponent<QuestCtrl>();

						questCtrl.QuestViewMode = QuestCtrl.ViewMode.ChapterList;
						questCtrl.SelectedWorldType = Worlds.Type.EventSolo;
						Main.ChangePage<QuestCtrl>( null, true );
						break;
					case Announcements.Types.TransitionTo.PromotionPresent:
						GoPromotionPresent();
						break;
					case Announcements.Types.TransitionTo.Gacha:
						Main.ChangePage<GachaCtrl>( new GachaCtrl.PageEvent( announcements.SceneId() ) );
						break;
				}
			}
		);
	}

	private void GoPromotionPresent() {
		Main.ChangePage<PromotionPresentCtrl>( null, true );
	}

	private void SetupBanner( IEnumerable<Announcements> announcements ) {
		//ニュースデータを更新して、必要ならアイコンを表示する。
		//更新があればアイコンを出す。
		var cache = new List<AnnouncementsInfo>();

		// Example: last viewed is 100. An item starting at 150 is New, one starting at 80 but
		// updated at 120 is Update, and one at 80 and 90 is None; newestUpdateTime ends at 150.
		long lastNewsViewedTime = AnnouncementsModel.GetLastNewsViewedTime();
		long newestUpdateTime = lastNewsViewedTime;
		foreach( Announcements anno in announcements ) {
			long[] timeStamps = new long[] {
				newestUpdateTime,
				anno.StartsAt(),
				anno.UpdatedAt(),
			};
			newestUpdateTime = timeStamps.Max();

			AnnouncementsBadgeType badgeType = AnnouncementsBadgeType.None;
			if( anno.StartsAt() > lastNewsViewedTime ) {
				badgeType = AnnouncementsBadgeType.New;
			} else if( anno.UpdatedAt() > lastNewsViewedTime ) {
				badgeType = AnnouncementsBadgeType.Update;
			} else {
				badgeType = AnnouncementsBadgeType.None;
			}
			cache.Add( new AnnouncementsInfo( anno, badgeType ) );
		}

		// Saved after the loop, so the next visit compares against the newest start or update time
		// seen. An empty list saves the old value unchanged.
		AnnouncementsModel.SaveLastNewsViewedTime( newestUpdateTime );

		string static_data_url = Main.Model.StaticDataUrl;
		var ui = Main.Res.CreateUI( RES_KEY_UI ).GetComponent<UIPageNewsList>();
		ui.Setup( static_data_url, cache, ( selectedAnnouncements ) => {
			this.ShowAnnouncementsDialog( selectedAnnouncements );
			TapjoyHelper.TrackEventWithCustomId( TapjoyHelper.TrackEventType.TapNewsListBanner, selectedAnnouncements.Id() );
		} );
	}
}

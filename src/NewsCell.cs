/*
 * Fills one row of the news list from an AnnouncementsInfo: a category badge, an optional new or
 * updated status badge, and either a downloaded banner texture or a text title on a plain sprite.
 * The row keeps the announcement and the handler passed to Setup, and hands the announcement back
 * when tapped.
 */
using UnityEngine;
using System;

public class NewsCell : MonoBehaviour {
	private const string BADGE_SPRITE_NAME_EVENT = "common_listlabel_event";
	private const string BADGE_SPRITE_NAME_GACHA = "common_listlabel_gacha";
	private const string BADGE_SPRITE_NAME_NOTICE = "common_listlabel_notice";
	private const string BADGE_SPRITE_NAME_OTHER = "common_listlabel_other";

	private const string STATUS_BADGE_SPRITE_NAME_NEW = "common_label_new";
	private const string STATUS_BADGE_SPRITE_NAME_UPDATE = "common_label_update";

	[SerializeField] private UISprite badgeSprite;
	[SerializeField] private UILabel badgeLabel;

	[SerializeField] private UITexture cellTexture;
	[SerializeField] private UISprite cellSprite;
	[SerializeField] private UILabel cellLabel;

	[SerializeField] private UISprite statusBadge;

	private AnnouncementsInfo announcementsInfo;
	private Action<Announcements> handler;

	public void Setup( AnnouncementsInfo announcementsInfo, Texture texture, Action<Announcements> callback ) {
		this.announcementsInfo = announcementsInfo;
		this.handler = callback;
		
		this.badgeSprite.gameObject.SetActive( true );
		this.badgeLabel.gameObject.SetActive( true );

		// Unknown categories fall to default and change nothing, leaving the badge as the prefab
		// or an earlier Setup left it.
		switch( announcementsInfo.announcements.Category() ) {
			case Announcements.Types.Category.Event:
				this.badgeSprite.spriteName = BADGE_SPRITE_NAME_EVENT;
				this.badgeLabel.text = Localization.Get( "DIC_NEWS_BADGE_EVENT" );
				break;
			case Announcements.Types.Category.Gacha:
				this.badgeSprite.spriteName = BADGE_SPRITE_NAME_GACHA;
				this.badgeLabel.text = Localization.Get( "DIC_NEWS_BADGE_GACHA" );
				break;
			case Announcements.Types.Category.Notice:
				this.badgeSprite.spriteName = BADGE_SPRITE_NAME_NOTICE;
				this.badgeLabel.text = Localization.Get( "DIC_NEWS_BADGE_NOTICE" );
				break;
			case Announcements.Types.Category.Other:
				this.badgeSprite.spriteName = BADGE_SPRITE_NAME_OTHER;
				this.badgeLabel.text = Localization.Get( "DIC_NEWS_BADGE_OTHER" );
				break;
			default:
				break;
		}

		// The status badge is optional in the prefab; rows without one skip this block.
		if( this.statusBadge != null ) {
			this.statusBadge.gameObject.SetActive( true );
			switch( announcementsInfo.announcementsBadgeType ) {
				// default is stacked with None, so any unlisted badge type hides the badge.
				default:
				case AnnouncementsBadgeType.None:
					this.statusBadge.gameObject.SetActive( false );
					break;
				case AnnouncementsBadgeType.New:
					this.statusBadge.spriteName = STATUS_BADGE_SPRITE_NAME_NEW;
					break;
				case AnnouncementsBadgeType.Update:
					this.statusBadge.spriteName = STATUS_BADGE_SPRITE_NAME_UPDATE;
					break;
			}
			// Resizes the badge to its new sprite's native size after the sprite name changes.
			this.statusBadge.MakePixelPerfect();
		}

		// A null texture, whether the announcement has no list image or the caller passed none,
		// switches to the title-text layout.
		if( texture != null ) {
			this.cellTexture.gameObject.SetActive( true );
			this.cellSprite.gameObject.SetActive( false );
			this.cellLabel.gameObject.SetActive( false );

			this.cellTexture.mainTexture = texture;
			this.cellTexture.MakePixelPerfect();
		} else {
			this.cellTexture.gameObject.SetActive( false );
			this.cellSprite.gameObject.SetActive( true );
			this.cellLabel.gameObject.SetActive( true );

			this.cellLabel.text = announcementsInfo.announcements.Title();
		}
	}

	/// <summary>
	/// NGUI sends OnClick to this object when it is tapped. Nothing is invoked until Setup has
	/// supplied both the handler and an announcement.
	/// </summary>
	private void OnClick() {
		if( this.handler != null && this.announcementsInfo != null && this.announcementsInfo.announcements != null ) {
			this.handler.Invoke( this.announcementsInfo.announcements );
		}
	}
}

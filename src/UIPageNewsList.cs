/*
 * Builds the news list by clearing the previous cells, then cloning a hidden template cell once
 * per announcement under a table and resetting the scroll view after layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPageNewsList : MonoBehaviour {
	[SerializeField] private UITable uiTable;
	[SerializeField] private NewsCell baseCell;
	[SerializeField] private UIScrollView uiScrollView;

	private List<NewsCell> newsCells = new List<NewsCell>();

	private void Awake() {
		this.baseCell.gameObject.SetActive( false );
	}

	public void Setup( string static_data_url, List<AnnouncementsInfo> announcementsInfos, Action<Announcements> callback ) {
		this.Cleanup();

		// Sorts the caller's list in place by ascending Priority.
		announcementsInfos.Sort( ( a,b ) => ( a.announcements.Priority().CompareTo( b.announcements.Priority() ) ) );
		for( int i = 0; i < announcementsInfos.Count; ++i ) {
			NewsCell cell = U.Instantiate( this.baseCell.gameObject, this.uiTable.gameObject.transform ).GetComponent<NewsCell>();
			cell.gameObject.SetActive( true );
			this.newsCells.Add( cell );

			// Declared inside the loop so each download callback captures its own cell and
			// announcement.
			AnnouncementsInfo announcementsInfo = announcementsInfos[i];
			if( announcementsInfo.announcements.IsListImage() ) {
				// Cells with list images are set up only when their download callback runs, so
				// they may fill in after the others.
				Downloader.FetchAnnouncementsTexture( cell.gameObject, static_data_url, AnnouncementsType.List, announcementsInfo.announcements, ( texture ) => {
					cell.Setup( announcementsInfo, texture, ( selectedAnnouncements ) => {
						callback( selectedAnnouncements );
					} );
				} );	
			} else {
				cell.Setup( announcementsInfo, null, ( selectedAnnouncements ) => {
					callback( selectedAnnouncements );
				} );
			}
		}

		this.uiTable.repositionNow = true;
		// After the table lays out its children, the scroll view returns to its start position.
		this.uiTable.onReposition = () => {
			this.uiScrollView.ResetPosition();			
		};
	}

	private void Cleanup() {
		foreach( var cell in this.newsCells ) {
			// Detached first because Destroy only takes effect later in the frame; otherwise the
			// old cells would still count as table children during repositioning.
			cell.transform.SetParent( null );
			Destroy( cell.gameObject );
		}
		this.newsCells.Clear();
	}
}

/*
 * Holds the multi-room page's banner and the three button callbacks the controller passes in, and
 * forwards each button press to its callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Stylish;

public class UIPageMultiRoomTypeSelect : MonoBehaviour {
	[SerializeField] private UIBanner uiBanner;

	private Action onCreateRoomButtonClick;
	private Action onRoomSearchButtonClick;
	private Action onAutoJoinButtonClick;
	
	public void Setup(
		Action onCreateRoomButtonClick,
		Action onRoomSearchButtonClick,
		Action onAutoJoinButtonClick
	) {
		this.onCreateRoomButtonClick = onCreateRoomButtonClick;
		this.onRoomSearchButtonClick = onRoomSearchButtonClick;
		this.onAutoJoinButtonClick = onAutoJoinButtonClick;
	}

	public void SetupBanner( string static_data_url, List<Announcements> announcements, System.Action<Announcements> onBannerClick ) {
		// Banners are requested with the Multi announcement type.
		this.uiBanner.Setup( static_data_url, AnnouncementsType.Multi, announcements, onBannerClick );
	}

	/// <summary>
	/// Setup must run first, because these handlers invoke the stored callbacks without null
	/// checks.
	/// </summary>
	public void OnCreateRoomClick() {
		this.onCreateRoomButtonClick();
	}
	
	public void OnRoomSearchClick() {
		this.onRoomSearchButtonClick();
	}

	public void OnAutoJoinClick() {
		this.onAutoJoinButtonClick();
	}
}

/*
 * Builds image URLs for announcements and event chapter lists by appending a path pattern to a
 * caller-supplied base and formatting in the record's id. It fetches them through DZCache under
 * one group, using the record's update time as the version. Callbacks fire only while the calling
 * GameObject still exists, and a failed fetch delivers null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SafelyCoroutine;

public static class Downloader {
	private const string STATIC_DATA_HOME_MULTI_URL = "announcements/announcement_small_{0}.png";
	private const string STATIC_DATA_DESCRIPTION_URL = "announcements/announcement_detail_{0}.png";
	private const string STATIC_DATA_LIST_URL = "announcements/announcement_{0}.png";
	private const string STATIC_DATA_EVENT_CHAPTER_LIST_TEXTURE_URL = "quest/event/chapter_list_{0}.png";

	private const string DZ_CACHE_GROUP_NAME = "banner_images";
	
	
	public static void FetchAnnouncementsTexture(GameObject caller, string static_data_url, AnnouncementsType type, Announcements announcement, Action<Texture> callback) {
		string requestUrlPath = string.Empty;
		switch (type) {
			case AnnouncementsType.Home:
			case AnnouncementsType.Multi:
				// With base "S/", type Home and Id 7, the path is
				// "S/announcements/announcement_small_7.png".
				requestUrlPath = string.Format (static_data_url + STATIC_DATA_HOME_MULTI_URL, announcement.Id());
				break;
			case AnnouncementsType.Detail:
				requestUrlPath = string.Format (static_data_url + STATIC_DATA_DESCRIPTION_URL, announcement.Id());
				break;
			case AnnouncementsType.List:
				requestUrlPath = string.Format (static_data_url + STATIC_DATA_LIST_URL, announcement.Id());
				break;
		}
		GetTexture(requestUrlPath, announcement.UpdatedAt(), (texture) => {
			// A destroyed GameObject compares as false in Unity, so results for screens already
			// closed are dropped.
			if (caller) {
				callback(texture);
			}
		}, () => {
			if (caller) {
				callback(null);
			}
		});
	}

	public static void FetchEventListTexture(GameObject caller, string static_data_url, ulong chapterId, Action<Texture> callback) {
		var requestUrlPath = string.Format (static_data_url + STATIC_DATA_EVENT_CHAPTER_LIST_TEXTURE_URL, chapterId);

		GetTexture(requestUrlPath, BaseChaptersPeer.RetrieveByPK(chapterId).UpdatedAt(), (texture) => {
			if (caller) {
				callback(texture);
			}
		}, () => {
			if (caller) {
				callback(null);
			}
		});
	}

	private static void GetTexture (string url, long version, Action<Texture> completeCallback, Action errorCallback)
	{
		// A changed version value lets DZCache fetch a new image for the same URL.
		DZCache.ImageForURL(DZ_CACHE_GROUP_NAME, url, version,
			(u, t) => { completeCallback(t); },
			() => { errorCallback(); }
		);
	}
}

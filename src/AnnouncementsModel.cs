/*
 * Fetches the announcement list through the shared API client and stores, in PlayerPrefs, the time
 * the player last viewed announcements. The two static methods use no instance state, so callers
 * can read or write that time without a model instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// お知らせの取得と、最後にお知らせを見た時刻の保存を行います。
/// </summary>
public class AnnouncementsModel : BaseModel
{
    /// <summary>
    /// PlayerPrefs key of the last viewed time (Unix milliseconds, kept as a decimal string).
    /// </summary>
    const string PP_LAST_NEWS_VIEWED_TIME = "AnnouncementsModel_last_news_viewed_time";

    public AnnouncementsModel(GameModel model) : base(model)
    {
    }

    public void FetchAnnouncements(Action<IEnumerable<Announcements>> onComplete, Action<Stylish.Error> onFail)
    {
        Model.Api.Request<AnnouncementsBody.Body>(new AnnouncementsCond(), response => {
            if (response.Error != null) {
                onFail(response.Error);
                return;
            }
            // A null entries array is reported as an empty sequence, so a successful fetch does
            // not hand onComplete a null list.
            onComplete(response.Body.entries ?? new Announcements[0]);
        });
    }

    public static long GetLastNewsViewedTime()
    {
        long time;
        // A missing key yields "0", and a stored string that does not parse also falls back to 0,
        // so a player with no saved time reads as 0.
        return long.TryParse(PlayerPrefs.GetString(PP_LAST_NEWS_VIEWED_TIME, "0"), out time) ? time : 0;
    }

    public static void SaveLastNewsViewedTime(long time)
    {
        PlayerPrefs.SetString(PP_LAST_NEWS_VIEWED_TIME, time.ToString());
        PlayerPrefs.Save();
    }
}

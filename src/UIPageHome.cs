/*
 * Home page view. It hides the mission, news and clan badges on wake, stores the click callbacks
 * from Setup, and forwards button clicks to them, ignoring any callback that is null. SetupBanner
 * passes the announcements to the banner with the Home type and keeps the drag callbacks. OnDrag
 * and OnDragEnd call those callbacks directly, so SetupBanner has to run before any drag reaches
 * this object.
 */
using UnityEngine;
using System;

public class UIPageHome : MonoBehaviour
{
    [SerializeField]
    UISprite missionNewMark;

    [SerializeField]
    UISprite newsNewMark;

    [SerializeField]
    UISprite clanNewMark;

    [SerializeField]
    UILabel missionNewLabel;

    [SerializeField]
    public UIBanner uiBanner;

    Action<Vector2> dragHandler;
    Action dragEndHandler;

    System.Action onClickMission;
    System.Action onClickRanking;
    System.Action onClickNews;
    System.Action onClickClan;

    void Awake()
    {
        newsNewMark.gameObject.SetActive(false);
        clanNewMark.gameObject.SetActive(false);
        missionNewMark.gameObject.SetActive(false);
        // The mission label stays empty until SetMissionBadge writes a count.
        missionNewLabel.text = string.Empty;
    }

    public void Setup(System.Action onClickMission, System.Action onClickRanking, System.Action onClickNews, System.Action onClickClan)
    {
        this.onClickMission = onClickMission;
        this.onClickRanking = onClickRanking;
        this.onClickNews = onClickNews;
        this.onClickClan = onClickClan;
    }

    public void SetupBanner(string static_data_url, System.Collections.Generic.List<Announcements> announcements, Action<Announcements> bannerClickCallback, Action<Vector2> dragCallback, Action dragEndCallback)
    {
        dragHandler = dragCallback;
        dragEndHandler = dragEndCallback;
        // static_data_url and the click callback go straight to the banner; this class keeps only
        // the drag handlers.
        uiBanner.Setup(static_data_url, AnnouncementsType.Home, announcements, bannerClickCallback);
    }

    void OnDrag(Vector2 delta)
    {
        // NGUI delivers drag movement here as a delta, which goes straight to the stored handler.
        dragHandler(delta);
    }

    void OnDragEnd()
    {
        dragEndHandler();
    }

    public void SetMissionBadge(ulong missionIncentiveCount)
    {
        // A count of zero hides the mark, but the label text is updated in every case, including
        // to "0".
        var isActive = missionIncentiveCount != 0;
        missionNewMark.gameObject.SetActive(isActive);
        missionNewLabel.text = missionIncentiveCount.ToString();
    }

    public void SetNewsBadge(bool showNewsBadge)
    {
        newsNewMark.gameObject.SetActive(showNewsBadge);
    }

    public void SetClanBadge(bool showClanBadge)
    {
        clanNewMark.gameObject.SetActive(showClanBadge);
    }

    public void OnClickMission()
    {
        if (onClickMission != null) { onClickMission(); }
    }

    public void OnClickRanking()
    {
        if (onClickRanking != null) { onClickRanking(); }
    }

    public void OnClickNews()
    {
        if (onClickNews != null) { onClickNews(); }
    }

    public void OnClickClan()
    {
        if (onClickClan != null) { onClickClan(); }
    }
}

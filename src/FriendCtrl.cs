/*
 * Page controller for the friends list, which shows one of three views: players the user follows,
 * players who follow the user, or name-search results. On activation it loads the UI and
 * background. SetupUi then either reruns the stored search or refreshes follows from the server
 * and requests player details for the current view. Each result is turned into FriendListInfo
 * entries, without the user, sorted by total power. Every cell gets per-view follow markers and an
 * optional follow button. Follow and unfollow call the server and rebuild through SetupUi, and
 * fetched player descriptions are cached until deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendCtrl : BasePageCtrl {
    private const string RES_KEY_UI = "ui_menu_friend";
    private const string RES_KEY_BG = "bg_menu_friend";
    private const string RES_PATH_UI = "PageCommon/UIPageFriendsList";
    private const string RES_PATH_BG = "Backgrounds/bg_blur";

    /// <summary>
    /// Denominator shown in the follower count label; the follow view uses the player's MaxFriend
    /// instead.
    /// </summary>
    private const int FOLLOWER_LIMIT_COUNT = 999;

    public enum ViewMode {
        Follow,
        Follower,
        SearchResult,
    }

    #region Variables
    private UIPageFriendsList ui;
    /// <summary>
    /// Player descriptions already fetched, keyed by player id, so reopening one needs no request;
    /// emptied in OnDeactive.
    /// </summary>
    private Dictionary<ulong, FriendBody.Body> friendDataCache = new Dictionary<ulong, FriendBody.Body>();

    /// <summary>
    /// Read by OnActive and SetupUi, so it must be set before the page activates. It also changes
    /// through the upper-right toggle and after a successful search.
    /// </summary>
    public ViewMode currentViewMode;

    /// <summary>
    /// Query that SetupUi reruns when the page opens in SearchResult mode; the search updates it
    /// only when it finds players.
    /// </summary>
    public string searchName;
    /// <summary>
    /// Players from the last successful search; reset on each activation.
    /// </summary>
    private PlayersBody.Player[] searchResultCache;
    #endregion Variables

    #region BasePageCtrl
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent) {
        base.OnActive(oldCtrl, pageEvent);

        searchResultCache = null;

        ResMng.Item[] resItems = {
			new ResMng.Item(RES_KEY_UI, RES_PATH_UI),
				new ResMng.Item(RES_KEY_BG, RES_PATH_BG)
		};
        // The load completes asynchronously, so the header set by the switch below appears before
        // the list UI exists.
        Main.Res.Load(resItems, () => {
            ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageFriendsList>();

            SetupUi();

            Main.SetBG(RES_KEY_BG);
            Main.PageUnlock(true);
        });

        // Only the follow and follower views get the upper-right toggle button; search results do
        // not.
        switch (currentViewMode) {
            case ViewMode.Follow:
            case ViewMode.Follower: {
                    SetupHomeElement(true);
                    break;
                }

            case ViewMode.SearchResult: {
                    SetupHomeElement(false);
                    break;
                }
        }
    }

    public override void OnDeactive(Type newCtrl) {
        base.OnDeactive(newCtrl);

        // Unity's bool conversion is false for a missing or destroyed UI, and in that case neither
        // resource is released here.
        if (ui) {
            Main.Res.DestroyUI(RES_KEY_UI, true);
            Main.Res.Unload(RES_KEY_BG);
        }

        friendDataCache.Clear();
    }
    #endregion BasePageCtrl

    private void SetupUiForFriends(List<FriendListInfo> friends) {
        // A null list gives an empty page with a count of 0. SetupUi passes null first to clear
        // the list while data loads.
        int count = (friends == null) ? 0 : friends.Count;

        UIPageFriendsList.CountFractionLabel countFractionLabel = null;

        switch (currentViewMode) {
            case ViewMode.Follow: {
                    // The follow view counts against the player's MaxFriend and the follower view
                    // against FOLLOWER_LIMIT_COUNT; search results show no count.
                    countFractionLabel = new UIPageFriendsList.CountFractionLabel(count, (int)Main.Model.User.Player.MaxFriend(), true);
                    break;
                }

            case ViewMode.Follower: {
                    countFractionLabel = new UIPageFriendsList.CountFractionLabel(count, FOLLOWER_LIMIT_COUNT, false);
                    break;
                }

            case ViewMode.SearchResult: {
                    break;
                }
        }

        // Read once so every cell's last-login text is measured from the same server time.
        ulong nowUnixTimestampMilliSec = Main.Model.Api.ServerUnixTimestampMilliSecNow;
        // Follow view: only the mutual marker, when both sides follow, and no follow button.
        // Follower view: isFollowingTarget alone sets the mutual marker and hides the button.
        // Search view: the one-way marker when only the user follows, the mutual marker when both
        // do, and the button only for players not yet followed.
        Action<UIFriendCell, FriendListInfo> onSetup = (UIFriendCell cell, FriendListInfo friend) => {
            bool showFollowingStatus = false;
            bool showMutualFollowingStatus = false;

            // Defaults to the follow action; each view below clears it where following is not
            // offered.
            Action<FriendListInfo> onFollowClick = OnFollowButtonClick;

            switch (currentViewMode) {
                case ViewMode.Follow: {
                        showFollowingStatus = false;
                        showMutualFollowingStatus = (friend.isFollowingTarget) && (friend.isFollower);
                        onFollowClick = null;

                        break;
                    }

                case ViewMode.Follower: {
                        showFollowingStatus = false;
                        showMutualFollowingStatus = friend.isFollowingTarget;

                        if (friend.isFollowingTarget) {
                            onFollowClick = null;
                        }

                        break;
                    }

                case ViewMode.SearchResult: {
                        showFollowingStatus = (friend.isFollowingTarget) && !(friend.isFollower);
                        showMutualFollowingStatus = (friend.isFollowingTarget) && (friend.isFollower);

                        if (friend.isFollowingTarget) {
                            onFollowClick = null;
                        }

                        break;
                    }
            }

            string lastLoginDateText = U.GetLastTimeString(friend.lastLoginUnixTimestampMilliSec, nowUnixTimestampMilliSec);
            cell.Setup(friend, OnFriendCellClick, ShowCharaDescription, CharaThumbnailLoadHandler,
                       showFollowingStatus, showMutualFollowingStatus, onFollowClick, lastLoginDateText,false);
        };

        UIPageFriendsList.Button upperRightAreaButton = null;
        // Only the search-result view gets a list button that opens a new search.
        if (currentViewMode == ViewMode.SearchResult) {
            upperRightAreaButton = new UIPageFriendsList.Button(Localization.Get("DIC_COMMON_BUTTON_SEARCH"), OnSearchButtonClick);
        }

        ui.Setup(friends, onSetup, null, null, upperRightAreaButton,Localization.Get("DIC_FOLLOWS_BOTTOMBANNER"), countFractionLabel);
    }

    private void SetupUi() {
        // Clears the list first so old entries are not shown while the request below is in flight.
        SetupUiForFriends(null);

        // Search mode reruns the saved query instead of loading follows.
        if (currentViewMode == ViewMode.SearchResult) {
            OnSearchDialogEnterClick(searchName);
            return;
        }

        // The progress dialog stays up until the follow refresh succeeds or fails. On failure a
        // common error dialog appears unless the app has already handled the error.
        UIDialogProcess.Create(Main.Res);
        Main.Model.User.UpdateFollows(() => {
            UIDialogProcess.Delete();

            RequestPlayersDetail();
        }, (isAppHandleError) => {
            UIDialogProcess.Delete();

            if (!isAppHandleError) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }

    private void ShowSearchResultFromCache() {
        SetupUiForFriends(GetFriendListInfos(searchResultCache));
    }

    private string GetTitle() {
        string title;

        switch (currentViewMode) {
            default:
            case ViewMode.Follow: {
                    title = Localization.Get("DIC_FOLLOWS_FOLLOW_TITLE");
                    break;
                }

            case ViewMode.Follower: {
                    title = Localization.Get("DIC_FOLLOWS_FOLLOWER_TITLE");
                    break;
                }

            case ViewMode.SearchResult: {
                    title = Localization.Get("DIC_FOLLOWS_SEARCH_RESULT_TITLE");
                    break;
                }
        }

        return title;
    }

    #region Upper right area
    /// <summary>
    /// Switches between the follow and follower views; from search results it goes to followers.
    /// Then it rebuilds the list and a header that includes the toggle.
    /// </summary>
    protected virtual void OnUpperRightAreaButtonClick() {
        switch (currentViewMode) {
            case ViewMode.Follow:
            case ViewMode.SearchResult: {
                    currentViewMode = ViewMode.Follower;
                    break;
                }

            case ViewMode.Follower: {
                    currentViewMode = ViewMode.Follow;
                    break;
                }
        }

        SetupUi();
        SetupHomeElement(true);
    }

    protected virtual string GetUpperRightAreaText() {
        switch (currentViewMode) {
            default:
            case ViewMode.Follow:
            case ViewMode.SearchResult: {
                    return Localization.Get("DIC_FOLLOWS_FOLLOWER_TITLE");
                }

            case ViewMode.Follower: {
                    return Localization.Get("DIC_FOLLOWS_FOLLOW_TITLE");
                }
        }
    }
    #endregion Upper right area

    #region Request
    /// <summary>
    /// Returns null for SearchResult, which RequestPlayersDetail treats like an empty list.
    /// </summary>
    private List<Follows> GetFollowDatas() {
        List<Follows> datas = null;

        switch (currentViewMode) {
            case ViewMode.Follow: {
                    datas = Main.Model.User.GetFollowingTargets();
                    break;
                }

            case ViewMode.Follower: {
                    datas = Main.Model.User.GetFollowers();
                    break;
                }
        }

        return datas;
    }

    /// <summary>
    /// Skips the user's own entry, sets each player's follow relations from the model, and sorts by
    /// total power, highest first. For example, powers 300, 900 and 500 come out as 900, 500, 300.
    /// </summary>
    private List<FriendListInfo> GetFriendListInfos(PlayersBody.Player[] playerDatas) {
        var friendDatas = new List<FriendListInfo>();

        foreach (PlayersBody.Player data in playerDatas) {
            if (data.player_id == Main.Model.User.Player.Id()) {
                continue;
            }

            var friend = new FriendListInfo(data, Main.Model.User.IsFollowingTarget(data.player_id), Main.Model.User.IsFollower(data.player_id) );
            friendDatas.Add(friend);
        }

        friendDatas.Sort((FriendListInfo a, FriendListInfo b) => { return b.totalPower.CompareTo(a.totalPower); });

        return friendDatas;
    }
    #endregion Request

    #region Plyaers detail
    private void RequestPlayersDetail() {
        List<Follows> followDatas = GetFollowDatas();

        // With nothing to request, the page shows an empty list without calling the server.
        if (followDatas == null || followDatas.Count <= 0) {
            SetupUiForFriends(null);
            return;
        }

        UIDialogProcess.Create(Main.Res);

        var playerIds = new List<ulong>();
        foreach (Follows followData in followDatas) {
            // The follow view takes each record's TargetId, and the follower view takes its
            // PlayerId.
            ulong playerId = (currentViewMode == ViewMode.Follow) ? followData.TargetId() : followData.PlayerId();
            playerIds.Add(playerId);
        }

        // Details for all ids are fetched in one request, then converted and shown.
        Main.Model.Friend.RequestPlayers(playerIds.ToArray(), (PlayersBody.Player[] players) => {
            UIDialogProcess.Delete();

            SetupUiForFriends(GetFriendListInfos(players));
        }, (isAppHandleError) => {
            UIDialogProcess.Delete();

            if (!isAppHandleError) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }
    #endregion Plyaers detail

    #region Search
    private void OnSearchButtonClick() {
        UISeachFriendDialog dialog = UISeachFriendDialog.Create(Main.Res);
        dialog.Setup(OnSearchDialogEnterClick);
    }

    private void OnSearchDialogEnterClick(string searchName) {
        // The header switches to search mode, without the toggle, before the query runs.
        SetupHomeElement(false);

        // This trims the parameter, which hides the field of the same name; the field itself is
        // updated only when the search returns results.
        searchName = searchName.Trim();

        // An empty or all-whitespace query shows a notice, and closing it returns to
        // FriendTopCtrl.
        if (string.IsNullOrEmpty(searchName)) {
            UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            dialog.Setup(Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"), Localization.Get("DIC_FOLLOWS_SEARCH_ERROR_DIALOG_MESSAGE_EMPTY"), (UIDialog.ButtonType buttonType) => {
                Main.ChangePage< FriendTopCtrl >();
            });
            return;
        }

        UIDialogProcess.Create(Main.Res);
        Main.Model.Friend.SearchPlayer(searchName,
                                       (PlayersBody.Player[] players) => {
            UIDialogProcess.Delete();

            // No players, or only the user, counts as no result: a notice is shown, then the page
            // returns to FriendTopCtrl.
            if (players == null || players.Length == 0 ||
                (players.Length == 1 && (players[0].player_id == Main.Model.User.Player.Id())))// 0は自分がいないとリクエスト失敗になるようなので、クライアント側で調整する
			{
                UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                dialog.Setup(Localization.Get("DIC_FOLLOWS_SEARCH_DIALOG_TITLE"), Localization.Get("DIC_FOLLOWS_SEARCH_ERROR_DIALOG_MESSAGE_NO_RESULT"), (UIDialog.ButtonType buttonType) => {
                    Main.ChangePage< FriendTopCtrl >();
                });
                return;
            }

            // Cache, query and view mode change only when players were found.
            searchResultCache = players;
            this.searchName = searchName;
            currentViewMode = ViewMode.SearchResult;
            ShowSearchResultFromCache();
        },
                                       (isAppHandleError) => {
            UIDialogProcess.Delete();

            if (!isAppHandleError) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }
    #endregion Search

    #region UIFriendCell onClick
    /// <summary>
    /// フォローボタンが押された時の挙動
    /// </summary>
    private void OnFollowButtonClick(FriendListInfo friend) {
        // Following stops at the MaxFriend limit. For example, with MaxFriend 30 and 30 players
        // followed, the limit dialog shows and no request is sent.
        if ((ulong)Main.Model.User.GetFollowingTargets().Count >= Main.Model.User.Player.MaxFriend()) {
            Main.Error.ShowFollowLimitOverDialog();
            return;
        }

        FollowFriend(friend.playerId);
    }

    /// <summary>
    /// フォロー
    /// </summary>
    private void FollowFriend(ulong playerId) {
        UIDialogProcess.Create(Main.Res);
        // After a successful follow, SetupUi reloads follows so markers and counts reflect the
        // change.
        Main.Model.User.FollowTargets(new ulong[1] { playerId }, () => {
            UIDialogProcess.Delete();
            SetupUi();
        },
        (isAppHandleError) => {
            UIDialogProcess.Delete();

            if (!isAppHandleError) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }

    /// <summary>
    /// フォロー解除
    /// </summary>
    private void UnFollowFriend(ulong playerId) {
        UIDialogProcess.Create(Main.Res);
        // After a successful unfollow, SetupUi reloads follows the same way as after following.
        Main.Model.User.UnFollow(playerId, () => {
            UIDialogProcess.Delete();
            SetupUi();
        },
        (isAppHandleError) => {
            UIDialogProcess.Delete();

            if (!isAppHandleError) {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }

    /// <summary>
    /// フェイスプレートが押された時の挙動
    /// </summary>
    private void OnFriendCellClick(FriendListInfo friend) {
        ulong playerId = friend.playerId;

        // Tapping a followed player asks whether to unfollow, and only the Positive button does
        // so. Tapping anyone else opens their description.
        if (Main.Model.User.IsFollowingTarget(playerId)) {
            UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
            dialog.Setup(Localization.Get("DIC_UNFOLLOW_DIALOG_TITLE"), Localization.Get("DIC_UNFOLLOW_DIALOG_MESSAGE"), (UIDialog.ButtonType buttonType) => {
                switch (buttonType) {
                    case UIDialog.ButtonType.Positive: {
                            UnFollowFriend(playerId);
                            break;
                        }

                    case UIDialog.ButtonType.Negative: {
                            break;
                        }
                }
            });
        } else {
            ShowCharaDescription(playerId);
        }
    }

    private void ShowCharaDescription(FriendListInfo friend) {
        ShowCharaDescription(friend.playerId);
    }

    private void ShowCharaDescription(ulong playerId) {
        // Uses the cached description if present. Otherwise it fetches it, caches it under the id
        // and shows it.
        if (friendDataCache.ContainsKey(playerId)) {
            ShowCharaDescription(friendDataCache[playerId]);
        } else {
            UIDialogProcess.Create(Main.Res);
            Main.Model.Friend.RequestPlayersDescription(playerId, (FriendBody.Body friendData) => {
                UIDialogProcess.Delete();

                friendDataCache.Add(playerId, friendData);

                ShowCharaDescription(friendData);
            },
            (isAppHandleError) => {
                UIDialogProcess.Delete();

                if (!isAppHandleError) {
                    Main.Error.ShowCommonErrorDialog(null, null);
                }
            });
        }
    }

    private void ShowCharaDescription(FriendBody.Body friendData) {
        // The list is hidden while the description dialog is open. When the dialog closes, the
        // list and the header for the current view are restored.
        Main.Pages.CharaDescriptionDialog.ShowForFirend(friendData, () => {
            ui.gameObject.SetActive(true);

            switch (currentViewMode) {
                case ViewMode.Follow:
                case ViewMode.Follower: {
                        SetupHomeElement(true);
                        break;
                    }

                case ViewMode.SearchResult: {
                        SetupHomeElement(false);
                        break;
                    }
            }
        }
                                                     , () => {
                                                         ui.gameObject.SetActive(false);
                                                     }, false);
    }
    #endregion UIFriendCell onClick

    /// <summary>
    /// Builds the shared header and footer with this view's title; the upper-right toggle is added
    /// only when requested.
    /// </summary>
    private void SetupHomeElement(bool showUpperRightAreaAction) {
        HomeCtrl.UpperRightAreaSetting upperRightAreaSetting = null;
        if (showUpperRightAreaAction) {
            upperRightAreaSetting = HomeCtrl.UpperRightAreaSetting.Button(GetUpperRightAreaText(), OnUpperRightAreaButtonClick);
        }

        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(GetTitle()), HomeCtrl.FooterTapTarget.MENU_FRIEND_TOP, null, upperRightAreaSetting);
    }
}

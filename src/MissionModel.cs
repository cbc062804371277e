/*
 * Builds the mission list shown to the player and sends mission reward claims to the server. The
 * list joins the master-data missions cached by Sync with the player's results from Model.User and
 * each mission's incentive. Sync must run before GetMissionInfos, or the cache is empty and no
 * infos are returned. Whether a mission counts as new is stored per mission id in PlayerPrefs.
 * GetMissionInfos records each mission it badges New, so the next call shows it without that
 * badge.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionModel : BaseModel {

    /// <summary>
    /// Filled with the mission id by GetShowedMissionPlayerPrefsKey: id 42 gives "SHOW_MISSION_42".
    /// </summary>
    private const string SHOWED_MISSION_PP_KEY = "SHOW_MISSION_{0}";
    /// <summary>
    /// Sync replaces this list whole, and GetMissionInfos reads only this cache, never the database
    /// directly.
    /// </summary>
    List<Missions> missions = new List<Missions>();
    public MissionModel(GameModel model) : base(model) {}

    public void Sync() {
        missions = Model.Mst.GetMissions();        
    }

    public string GetUnderComment() {
        return Localization.Get("DIC_MISSION_MARQUEE");
    }

    /// <summary>
    /// On failure only onFailCallback runs, with the request's isAppHandleError flag. On success
    /// the response is unpacked as MissionReceiveBody.Body and handed to onCompleteCallback.
    /// </summary>
    public void ReceiveMission(ulong[] missionIds, System.Action<MissionReceiveBody.Body> onCompleteCallback, System.Action<bool> onFailCallback) {
        Model.Api.Request(new MissionReceiveCond(missionIds), (isSucceeded, isAppHandleError, httpResponse) => {
            if (!isSucceeded) {
                onFailCallback(isAppHandleError);
                return;
            }
            // 受け取り成功
            var body = new MsgPack.ObjectPacker().Unpack<MissionReceiveBody.Body>(httpResponse.Data);

            onCompleteCallback(body);
        });
    }

    public MissionInfo[] GetMissionInfos() {
        List<MissionInfo> missionInfos = new List<MissionInfo>();
        List<PlayerMissionResults> playerMissionResults = Model.User.PlayerMissionResults;
        for(int i=0; i<missions.Count; i++) {
            // A mission with no player result counts as not received and not cleared, with an
            // achieved count of zero.
            var playerMissionResult = playerMissionResults.Find(d => d.MissionId() == missions[i].Id());
            MissionIncentives missionIncentive = MissionIncentivesPeer.RetrieveByMissionId(missions[i].Id());
            // Missions with no incentive row are left out entirely, before any badge is chosen or
            // PlayerPrefs key is written.
            if (missionIncentive == null) continue;
            bool isReceived = playerMissionResult == null ? false : playerMissionResult.MissionStatus() == (ulong)MissionStatusType.Received;
            BadgeType badgeType;
            // Clear (status Clear or Received) takes precedence over New, and New over None. A
            // cleared mission is therefore never recorded as seen here.
            if (playerMissionResult != null && (playerMissionResult.MissionStatus() == (ulong)MissionStatusType.Clear || playerMissionResult.MissionStatus() == (ulong)MissionStatusType.Received)) {
                badgeType = BadgeType.Clear;
            } else if (IsNewMission( missions[i].Id() )) {
                badgeType = BadgeType.New;
                // Writing the key now means only the first call that lists this id badges it New.
                SaveShowedMission(missions[i].Id());
            } else{
                badgeType = BadgeType.None;
            }
            if (missions[i].MissionType() == (ulong)MissionType.DailyMission) {
                var dailyMission = DailyMissionsPeer.RetrieveByMissionId(missions[i].Id());
                // A daily mission tied to one weekday is shown only when it matches the server's
                // current weekday in JST; DailyMissions.WeekdayType.None skips that check.
                if (dailyMission.GetWeekday() != DailyMissions.WeekdayType.None && dailyMission.GetDayOfWeek() != Model.Api.ServerTime.DayOfWeekInJst) continue;
                // Daily missions also need the current time inside their start and end window, as
                // judged by Model.IsDuringPeriod.
                bool isDuringPeriod = Model.IsDuringPeriod(dailyMission.StartsAtDateTime(), dailyMission.EndsAtDateTime());
                if (!isDuringPeriod) continue;
            }
            ulong achievedCount = playerMissionResult == null ? 0 : playerMissionResult.AchievedCount();
            missionInfos.Add(new MissionInfo(missions[i].Id(), missions[i].Title(), isReceived, badgeType, (IncentiveType)missionIncentive.IncentiveType(), missionIncentive.Count(),
                                             missionIncentive.IncentiveId(), missions[i].MissionType(), missions[i].MissionCondition(), missions[i].ConditionValue(), achievedCount, missionIncentive.Description()));
        }
        return missionInfos.ToArray();
    }
    
    void SaveShowedMission(ulong missionId) {
        // ミッション名は週替わりで違うため、Idで判断
        PlayerPrefs.SetInt(GetShowedMissionPlayerPrefsKey(missionId), 1);
    }

    bool IsNewMission(ulong missionId) {
        // Only the key's presence is checked; the stored value 1 is never read.
        return !PlayerPrefs.HasKey(GetShowedMissionPlayerPrefsKey(missionId));
    }

    string GetShowedMissionPlayerPrefsKey(ulong missionId) {
        return string.Format(SHOWED_MISSION_PP_KEY, missionId);
    }
}

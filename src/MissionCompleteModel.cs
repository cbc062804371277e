/// <summary>
/// Sends a mission-complete request for a tutorial mission, using the enum value as the mission id.
/// It does nothing when the player has no result row for that id or its status is above zero.
/// Request failure is ignored silently.
/// </summary>
public class MissionCompleteModel : BaseModel {

    public MissionCompleteModel(GameModel model) : base(model) {}

    public void CompleteTutorialMission(TutorialMissionType tutorialMissionType) {
        // The tutorial enum values are used directly as mission ids, so each member must equal a
        // mission id.
        ulong missionId = (ulong)tutorialMissionType;
        PlayerMissionResults playerMissionResult = Model.User.PlayerMissionResults.Find(d => d.MissionId() == missionId);

        if (playerMissionResult == null) return;

        // 既に達成済み
        if (playerMissionResult.MissionStatus() > 0) return;

        Model.Api.Request(new MissionCompleteCond(missionId) , (isSucceeded, isAppHandleError, httpResponse) => {
            if (!isSucceeded) {
                return;
            }
            var body = new MsgPack.ObjectPacker().Unpack<MissionCompleteBody.Body>(httpResponse.Data);
        });
    }
}

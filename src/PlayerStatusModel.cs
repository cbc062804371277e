/// <summary>
/// Fetches the player's status and passes the present count and mission incentive count to
/// onCompleteCallback. On a failed request the callback is never called.
/// </summary>
public class PlayerStatusModel : BaseModel {

    public PlayerStatusModel(GameModel model) : base(model) {}

    /// <summary>
    /// プレイヤーのステータスを取得
    /// </summary>
    public void FetchPlayerStatus(System.Action<ulong, ulong> onCompleteCallback) {

        Model.Api.Request(new PlayerStatusCond(), (isSucceeded, isAppHandleError, httpResponse) => {

            if (!isSucceeded) {
                return;
            }
            var playerStatusBody = new MsgPack.ObjectPacker().Unpack<PlayerStatusBody.Body>(httpResponse.Data);
            onCompleteCallback(playerStatusBody.present_count, playerStatusBody.mission_incentive_count);

        });
    }
}

/*
 * Builds, for one quest, a list pairing each stamp incentive's count with info on the present it
 * grants.
 */
using System.Collections.Generic;
using System.Linq;

public class StampIncentiveModel : BaseModel {

    public StampIncentiveModel(GameModel model) : base(model) {
    }
    
    public List<StampIncentiveInfo> GetStampIncentiveInfos(ulong quest_id) {

        // The result keeps the incentive rows' id order, and one present lookup runs per row.
        return QuestStampIncentivesPeer.RetrieveByQuestIdOrderById(quest_id)
        .Select((QuestStampIncentives stampIncentive) => {
            Presents presents = BasePresentsPeer.RetrieveByPK(stampIncentive.PresentId());
            return new StampIncentiveInfo(quest_id,stampIncentive.Count(),PresentInfo.Create(presents));
        }).ToList();
    }

}

/*
 * Builds the list of gachas the player can draw now and sends draw requests to the server.
 * GetPlayableGachas filters master gacha records through IsPlayable, which checks the playable
 * type, the active period from GameModel and the remaining count from GetDrawLimitCount. It then
 * joins in the active features and any ticket item. RequestDraw posts a draw and, on success,
 * writes each changed part of the player's data into the user model before handing the response to
 * the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MsgPack;

public class GachaModel : BaseModel
{
    public GachaModel(GameModel model)
        : base(model)
    {
    }

    public List<Gacha> GetPlayableGachas()
    {
        // Ordered by priority, with ID breaking ties.
        var gachas = GachasPeer.RetrievePlayableGachas()
            .Where(g => IsPlayable(g.Id()))
            .OrderBy(g => g.Priority())
            .ThenBy(g => g.Id());
        // Features active at the server's current time, fetched once and matched to each gacha by
        // ID below.
        var features = GachaFeaturesPeer.RetrieveActiveFeaturesByTime(Model.Api.ServerUnixTimestampMilliSecNow);
        return gachas
            .Select(gacha =>
            {
                // Stays null unless the gacha costs tickets; every package of that gacha gets the
                // same ticket item.
                Items ticketItem = null;
                if (gacha.CostType() == Gachas.Types.CostType.Ticket)
                {
                    var itemId = GachaTicketsPeer.RetrieveByGachaId(gacha.Id()).ItemId();
                    ticketItem = BaseItemsPeer.RetrieveByPK(itemId);
                }
                // One package per gacha detail, carrying that detail's count.
                return new Gacha(gacha, features.FindAll(f => f.GachaId() == gacha.Id()).ToArray(), gacha.Details.Select(d => new GachaPackage(gacha, d.Count(), ticketItem)).ToArray());
            })
            .ToList();
    }

    /// <summary>
    /// Sentinel meaning the gacha has no draw cap.
    /// </summary>
    public const ulong DRAW_LIMIT_COUNT_INFINITY = ulong.MaxValue;

    public class Gacha
    {
        public Gacha(Gachas gacha, GachaFeatures[] features, GachaPackage[] packages)
        {
            Id = gacha.Id();
            Name = gacha.Name();
            Priority = gacha.Priority();
            IsDisplayBanner = gacha.IsDisplayBanner();
            GachaType = gacha.GachaType();
            FeatureIds = features.Select(f => f.FeatureId()).ToArray();
            Packages = packages;
        }

        public ulong Id { get; private set; }
        public string Name { get; private set; }
        public ulong Priority { get; private set; }
        public bool IsDisplayBanner { get; private set; }
        public Gachas.Types.GachaType GachaType { get; private set; }
        public ulong[] FeatureIds { get; private set; }
        public GachaPackage[] Packages { get; private set; }
    }

    public ulong GetDrawLimitCount(ulong gachaId)
    {
        var gachas = BaseGachasPeer.RetrieveByPK(gachaId);
        if (!gachas.PlayableCount().HasValue)
        {
            return DRAW_LIMIT_COUNT_INFINITY;
        }

        var maxCount = gachas.PlayableCount().Value;
        var playerGachaCount = Model.User.GetGachaCount(gachaId);
        // Remaining draws, floored at zero: a cap of 10 with 3 used gives 7, and with 12 used
        // gives 0.
        if (maxCount < playerGachaCount)
        {
            return 0;
        }
        return maxCount - playerGachaCount;
    }

    public bool IsPlayable(ulong gachaId)
    {
        var gacha = BaseGachasPeer.RetrieveByPK(gachaId);
        if (gacha.PlayableType() != Gachas.Types.PlayableType.Playable)
        {
            return false;
        }
        if (!Model.IsDuringPeriod(gacha.StartsAtDateTime(), gacha.EndsAtDateTime()))
        {
            return false;
        }
        // The unlimited sentinel is nonzero, so uncapped gachas pass this check.
        return GetDrawLimitCount(gachaId) != 0;
    }

    public void RequestDraw(ulong gachaId, ulong count, Action<GachaBody.Body> onComplete, Action onExpired, Action<bool> onFail)
    {
        Model.Api.Request(new GachaDrawCond(gachaId, count), (isSucceeded, isAppHandleError, httpResponse) =>
        {

            if (!isSucceeded)
            {
                // Failures are split: an expired gacha goes to onExpired, and any other error goes
                // to onFail with the app-handled flag.
                if (ApiManager.IsGachaExpired(httpResponse))
                {
                    onExpired();
                } else
                {
                    onFail(isAppHandleError);
                }
                return;
            }

            var body = new ObjectPacker().Unpack<GachaBody.Body>(httpResponse.Data);
            // The user model is updated before onComplete, so the callback already sees the new
            // player, units, equipment, items and draw counts.
            Model.User.SetPlayer(body.modified_player);
            Model.User.AddOrUpdatePlayerUnits(body.modified_player_units);
            Model.User.AddOrUpdateEquipmentInventory(body.modified_equipment_inventories);
            Model.User.AddOrUpdateItemInventories(body.modified_item_inventories);
            Model.User.AddOrUpdatePlayerUnitEquipment(body.modified_player_unit_equipments);
            Model.User.AddOrUpdatePlayerGachaCounts(body.player_gacha_count);

            onComplete(body);
        });
    }
}

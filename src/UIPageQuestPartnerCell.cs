/*
 * One partner cell. Setup writes the rank, name, total power and leader unit details. It picks at
 * most one follow-relationship icon and instantiates a character thumbnail cell under the
 * placeholder. A long press on that thumbnail passes the partner's player id and the pressed cell
 * to the caller. OnClick passes the stored partner info to onSelect.
 */
using System;
using UnityEngine;

public class UIPageQuestPartnerCell : MonoBehaviour
{
    // 順位ラベル
    [SerializeField]
    private UILabel rankLabel;

    // プレイヤー名ラベル
    [SerializeField]
    private UILabel nameLabel;

    // 総戦闘力
    [SerializeField]
    private UILabel totalPowerLabel;

    // 相互フォロー
    [SerializeField]
    private UISprite mutualFollowSprite;

    // フォローアイコン
    [SerializeField]
    private UISprite followSprite;

    // フォロワーアイコン
    [SerializeField]
    private UISprite followerSprite;

    // リーダーキャラ名
    [SerializeField]
    private UILabel leaderUnitName;

    // リーダーキャラのレベル
    [SerializeField]
    private UILabel leaderUnitLevel;

    // リーダーキャラのスプライト
    [SerializeField]
    private Transform thumbnailPlaceholder;

    // リーダーキャラのスプライトのセルレイアウト
    [SerializeField]
    private UICharacterCell charaBaseCell;

    // プレイヤー選択時のコールバック
    private Action<QuestPartnerInfo> onSelect;

    // 表示しているリーダーキャラ情報
    private QuestPartnerInfo info;

    // サポーター選択画面のセルをサポーターの情報で更新、リーダーキャラ画像を表現するセルの生成をここで行ってる
    // onSelectをコール時：Joinシーンにあるボタンのスクリプトへ
    // onCharaThumbnailPressをコール時：TeamDetailPartsのコールバック処理(このスクリプトの利用箇所を調べてみたところ)
    // loadThumbnailHandler：表示したいサムネ画像のIDと結果受信時にやりたいコールバック処理を渡し中でDL処理(途中、キャラクターパック側で作成してたtextureを上書き)
    public void Setup(QuestPartnerInfo info, Action<QuestPartnerInfo> onSelect, 
            Action<ulong, UICharacterCell> onCharaThumbnailPress,
            Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailHandler)
    {
        // OnClick uses both of these without null checks, so Setup must run before a tap.
        this.onSelect = onSelect;
        this.info = info;

        this.rankLabel.text = Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", info.rank);

        nameLabel.text = info.playerName;

        totalPowerLabel.text = info.totalPower.ToString();

        leaderUnitName.text = info.leaderUnitName;

        leaderUnitLevel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.leaderUnitLevel);

        // The three icons are exclusive: following and followed shows mutual, following only shows
        // follow, followed only shows follower, and neither shows none.
        mutualFollowSprite.gameObject.SetActive(info.isFollowingTarget && info.isFollower);
        followSprite.gameObject.SetActive(info.isFollowingTarget && !info.isFollower);
        followerSprite.gameObject.SetActive(!info.isFollowingTarget && info.isFollower);

        // Each Setup call instantiates a new thumbnail cell under the placeholder; the list calls
        // it once per freshly cloned cell.
        UICharacterCell cell = U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
        // The thumbnail loading handler is handed through unchanged, so the character cell fetches
        // its own texture.
        cell.Setup(info.characterId, info.elementType, info.rarity, loadThumbnailHandler);
        cell.ShowRarityStars();
        // The lambda captures this partner's info, so a long press reports this partner's player
        // id whichever cell instance was pressed.
        cell.onLongPress = (pressedCell) => {
            onCharaThumbnailPress(info.playerId, pressedCell);
        };
    }

    // サポーター選択画面のセルをタップした時のコールバック（処理の実態：Joinシーンにあるボタンのスクリプトへ）
    private void OnClick()
    {
        onSelect(info);
    }
}

/*
 * Translates a LayerType into a Unity layer index through a fixed table. Any type missing from the
 * table yields -1, so callers can tell a missing mapping apart from the Default layer 0.
 */
using System.Collections.Generic;

internal static class LayerTypeExt
{
    private static readonly Dictionary<LayerType, int> layerIndexes = new Dictionary<LayerType, int>
    {
        { LayerType.Default, 0 },                   // Default : 通常
        { LayerType.BG, 8 },                        // BG:背景
        { LayerType.Capture, 9 },                   // Capture : スクリーンショット
        { LayerType.GachaAnimation, 11 },           // GachaAnimation : ガチャアニメーション
        { LayerType.EvolutionAnimation, 12 },       // EvolutionAnimation : 進化アニメーション
        { LayerType.NGUI, 15 },                     // NGUI (2D)
        { LayerType.USMScreen, 17 },                // USMScreen : バトルアニメユニット以外の前面に表示するUSMアニメ用レイヤー
        { LayerType.BattleUsm, 19 },                // バトルで使用するUSMアニメ
        { LayerType.NGUIDialog, 20 },               // ダイアログ中 (なぜか19でダイアログが幕・USMの下に表示されてしまったため、USMの上にDialogが出るように1段放しました)
        { LayerType.FieldGround, 25 },              // フィールドの床
        { LayerType.Chara, 28 },                    // キャラ (Unit)
        { LayerType.Scenario, 30 }                  // シナリオ画面
    };

    public static int GetIndex(this LayerType layerType)
    {
        int index;

        if (layerIndexes.TryGetValue(layerType, out index))
        {
            return index;
        }

        // -1 is outside Unity's 0 to 31 layer range, so check for it before assigning the result
        // to a GameObject's layer.
        return -1;
    }
}

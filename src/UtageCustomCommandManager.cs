using UnityEngine;

/// <summary>
/// 宴(Utage)システムに置くカスタムコマンド管理. シナリオ側からゲーム側(MainCtrl)を参照するための窓口.
/// </summary>
public class UtageCustomCommandManager : MonoBehaviour
{
    /// <summary>
    /// ScenarioCtrlが宴システムを生成したときにセットする
    /// </summary>
    public MainCtrl Main { get; set; }
}

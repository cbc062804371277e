using UnityEngine;

/// <summary>
/// メニュー
/// </summary>
public class UIPageMenu : MonoBehaviour
{
  /// <summary>
  /// 公式サイトボタン
  /// </summary>
  [SerializeField]
  private GameObject officalCell;

  public void Setup(bool isReview)
  {
    // Review builds hide the official site button.
    officalCell.SetActive(!isReview);
  }
}

/*
 * Points the user at one widget: Mask anchors a touch hole exactly to the target and an image hole
 * 30 units larger on each side. It shows the top arrow for targets whose world center is below
 * zero and the bottom arrow otherwise. LockFingerGestures is called every frame until OnDestroy
 * calls UnLockFingerGestures.
 */
using UnityEngine;

/// <summary>
/// UIのマスクに使う項目
/// </summary>
public class UIMaskPage : MonoBehaviour
{
  [SerializeField] private UIWidget maskHoleImageWidget;

  [SerializeField] private UIWidget maskHoleTouchWidget;

  [SerializeField] private UIWidget topArrowWidget;

  [SerializeField] private UIWidget bottomArrowWidget;

  /// <summary>
  /// マスクする
  /// </summary>
  public void Mask(UIWidget targetWidget)
  {
    if (!targetWidget)
    {
      return;
    }

    maskHoleTouchWidget.updateAnchors = UIRect.AnchorUpdate.OnStart;
    maskHoleTouchWidget.SetAnchor(targetWidget.gameObject, 0, 0, 0, 0);

    // The aspect ratio follows the longer side, e.g. a 200×80 target uses BasedOnWidth.
    maskHoleImageWidget.keepAspectRatio = (targetWidget.width >= targetWidget.height) ? UIWidget.AspectRatioSource.BasedOnWidth : UIWidget.AspectRatioSource.BasedOnHeight;
    maskHoleImageWidget.updateAnchors = UIRect.AnchorUpdate.OnStart;
    maskHoleImageWidget.SetAnchor(targetWidget.gameObject, -30, -30, 30, 30);

    if (targetWidget.worldCenter.y < 0)
    {
      topArrowWidget.gameObject.SetActive(true);
      bottomArrowWidget.gameObject.SetActive(false);
    }
    else
    {
      topArrowWidget.gameObject.SetActive(false);
      bottomArrowWidget.gameObject.SetActive(true);
    }
  }

  private void Update()
  {
    MainCtrl.LockFingerGestures();
  }

  private void OnDestroy()
  {
    MainCtrl.UnLockFingerGestures();
  }
}

/*
 * Marks a spot in the UI where a Spine character is shown: Attach moves the given unit to this
 * holder's on-screen position, scales it, turns it toward the configured side and shows its name.
 */
using UnityEngine;

/// <summary>
/// Spineの置き場
/// </summary>
[RequireComponent(typeof (UIWidget))]
public class UISpineUnitHolder : MonoBehaviour
{
    /*----------------------------------------------------------------------------------------------
     * enum
     *--------------------------------------------------------------------------------------------*/
    /// <summary>
    /// 置物の方向
    /// </summary>
    private enum DirectionType
    {
        Left,
        Right
    }

    /*-------------------------------------------------------------------------------------------
	 * [SerializeField] private メンバ変数;
	 *-----------------------------------------------------------------------------------------*/
    [SerializeField] private DirectionType direction;
    [SerializeField] private UILabel nameLabel;
    /// <summary>
    /// Applied to x and y in Attach; the z scale is set to 1.
    /// </summary>
    [SerializeField] private float scaleRate = 0.7f;

    private void Awake()
    {
        // The label starts empty, so a holder with nothing attached shows no name.
        nameLabel.text = string.Empty;
    }

    /*---------------------------------------------------------------------------------------------
	 * publicメソッド
	 *--------------------------------------------------------------------------------------------*/
    /// <summary>
    /// 置物の表示
    /// </summary>
    /// <param name="spineUnit">表示するスパインのモデル</param>
    /// <param name="name">名前</param>
    public void Attach(SpineUnit spineUnit, string name)
    {
        // Converts through screen space. The camera that renders this object's layer projects its
        // position to a screen point, and Camera.main unprojects that point, so the unit lands
        // under the same spot on screen. The screen z becomes the depth in front of Camera.main.
        var offset = NGUITools.FindCameraForLayer(gameObject.layer).WorldToScreenPoint(transform.position);
        offset = Camera.main.ScreenToWorldPoint(offset);

        spineUnit.transform.localScale = new Vector3(scaleRate, scaleRate, 1f);
        // LookToRight receives true only when direction is Right.
        spineUnit.LookToRight(direction == DirectionType.Right);
        spineUnit.transform.position = offset;
        nameLabel.text = name;
    }
}

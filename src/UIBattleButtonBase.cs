/*
 * Defines only the flick direction enum used for two-point touches.
 */
using UnityEngine;

public class UIBattleButtonBase : MonoBehaviour
{
	/// <summary>
	/// ２点タッチ時のフリック位置を示す列挙型
	/// </summary>
	public enum FlickPositionType
	{
		Top,
		Right,
		Bottom,
		Left,
		Center,
		None
	}
}

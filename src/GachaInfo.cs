using UnityEngine;
using System;

/// <summary>
/// ガチャシーンで利用するViewModel。
/// </summary>
[Serializable]
public class GachaInfo {

	/// <summary>
	/// Holds no data yet; Serializable for Unity.
	/// </summary>
	public GachaInfo() {
	}
}

using System;
using UnityEngine;

/// <summary>
/// バルーン型UI基底クラス
/// </summary>
[Serializable]
public abstract class UIBalloon : MonoBehaviour
{

	/// <summary>
	/// バルーンの寿命(sec)
	/// </summary>
	const float BALLOON_LIFE_TIME = 3f;

	/// <summary>
	/// 深度加計値のステップ数
	/// </summary>
	protected const int DEPTH_STEP_COUNT = 3;

	/// <summary>
	/// Shared by every balloon; only the balloon whose depth matches resets it on disable.
	/// </summary>
	protected static int currentDepthAddition = 0;
	
	/// <summary>
	/// プレイヤーID
	/// </summary>
	public UInt64 PlayerID { get; protected set; }

	/// <summary>
	/// バルーンの寿命
	/// </summary>
	[SerializeField]
	float lifeTime;

	/// <summary>
	/// 深度加計値
	/// </summary>
	protected int depthAddition;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake ()
	{
		lifeTime = BALLOON_LIFE_TIME;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update ()
	{
		// Balloons destroy themselves after three seconds; lifeTime is reset in Awake, so the
		// serialized value has no effect.
		lifeTime -= Time.deltaTime;
		if(lifeTime <= 0) {
			Destroy(gameObject);
		}
	}

	public virtual void OnDisable ()
	{
		// The shared depth returns to zero only when the newest balloon goes, so older balloons
		// leaving do not reset it.
		if (depthAddition == currentDepthAddition) {
			currentDepthAddition = 0;
		}
	}
}

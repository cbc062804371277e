/*
 * Plays a movie file as a skill effect on one or more flat quads, called screens, placed either at
 * fixed map positions or in front of battle units. Screens are pooled GameObjects with a
 * four-vertex mesh. PlayForMap and PlayForSolo take screens from the pool, move their corners with
 * CalcVertices and hand them to the _Play coroutine. _Play attaches a CriManaPlayer to this
 * object, waits until it is ready, and shows its movie material on the screens until playback
 * ends. It then removes the player, hides the screens and returns them to the pool before calling
 * the end callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// スキルエフェクトプレイヤー
/// </summary>
public class SkillEffPlayer : MonoBehaviour
{
	////////////////////////////////////////////////////////////////

	/// <summary>
	/// スクリーンのサイズ種別
	/// </summary>
	public enum SizeType
	{
		EnemySoloM,
		EnemySoloL,
		EnemyMapM,
		EnemyMapL,
		PlayerSoloM,
		PlayerMapM
	}

	////////////////////////////////////////////////////////////////

	const float SCREEN_OFFSET_Z = -0.45f;

	/// <summary>
	/// CalcVertices reads each size as x = width, y = height and z = vertical shift of the bottom
	/// edge from the origin, not as depth.
	/// </summary>
	static Vector3 SIZE_ENEMY_SOLO_M = new Vector3 (12.5f, 12.5f, -1.8f);
	static Vector3 SIZE_ENEMY_SOLO_L = new Vector3 (18.0f, 18.0f, -1.0f);
	static Vector3 SIZE_ENEMY_MAP_M = new Vector3 (18.0f, 12.0f, -1.3f);
	static Vector3 SIZE_ENEMY_MAP_L = new Vector3 (20.25f, 13.5f, -1.75f);
	static Vector3 SIZE_PLAYER_SOLO_M = new Vector3 (6.0f, 6.0f, -0.3f);
	static Vector3 SIZE_PLAYER_MAP_M = new Vector3 (9.0f, 6.0f, 0.0f);

	static Vector3 POS_ENEMY_MAP_M = new Vector3 (-1.0f, 0.9f, 24.0f);
	static Vector3 POS_ENEMY_MAP_L = new Vector3 (0.0f, 1.2f, 24.0f);
	static Vector3 POS_PLAYER_MAP = new Vector3 (2.9f, -0.3f, 13.42f);

	static Dictionary<SizeType, Vector3> sizeMap = new Dictionary<SizeType, Vector3> {
			{ SizeType.EnemySoloM, SIZE_ENEMY_SOLO_M },
			{ SizeType.EnemySoloL, SIZE_ENEMY_SOLO_L },
			{ SizeType.EnemyMapM, SIZE_ENEMY_MAP_M },
			{ SizeType.EnemyMapL, SIZE_ENEMY_MAP_L },
			{ SizeType.PlayerSoloM, SIZE_PLAYER_SOLO_M },
			{ SizeType.PlayerMapM, SIZE_PLAYER_MAP_M }
	};

	/// <summary>
	/// Placeholder corners, written in the order CalcVertices uses and that the triangles and UVs
	/// below assume: 0 top-right, 1 bottom-left, 2 top-left, 3 bottom-right.
	/// </summary>
	static Vector3[] defaultVertices = new Vector3[] {
		Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
	};
	/// <summary>
	/// The two triangles (0,1,2) and (3,1,0) share the diagonal from corner 1 to corner 0 and
	/// together cover the quad.
	/// </summary>
	static int[] defaultTriangles = new int[] { 0, 1, 2, 3, 1, 0 };
	static Vector2[] defaultUvs = new Vector2[] {
		new Vector2 (1.0f, 1.0f), new Vector2 (0.0f, 0.0f), new Vector2 (0.0f, 1.0f), new Vector2 (1.0f, 0.0f)
	};

	/// <summary>
	/// Holds the idle, inactive screens, shared by every running play. _Play returns each screen
	/// here, so the pool can grow past its first eight when GetReusableScreen has to create more.
	/// </summary>
	Queue<GameObject> screenPool = new Queue<GameObject> ();

	////////////////////////////////////////////////////////////////

	/// <summary>
	/// マップ上にエフェクトを描画します
	/// </summary>
	public void PlayForMap (string fileName, SizeType sizeType, Action playEndCallback = null)
	{
		if (sizeType != SizeType.EnemyMapM && sizeType != SizeType.EnemyMapL && sizeType != SizeType.PlayerMapM) {
			if (playEndCallback != null) {

				playEndCallback ();
				return;
			}
		}

		var screen = GetReusableScreen ();

		// The origin comes from the size type: EnemyMapM and EnemyMapL use their own fixed
		// positions, and any other type reaching here uses POS_PLAYER_MAP.
		var originPos = (sizeType == SizeType.EnemyMapM) ? POS_ENEMY_MAP_M :
			((sizeType == SizeType.EnemyMapL) ? POS_ENEMY_MAP_L : POS_PLAYER_MAP);
		
		var mesh = screen.GetComponent<MeshFilter> ().mesh;
		mesh.vertices = CalcVertices (originPos, sizeType);
		mesh.RecalculateBounds ();

		var screens = new List<GameObject> ();
		screens.Add (screen);

		StartCoroutine (_Play (screens, fileName, playEndCallback));
	}

	/// <summary>
	/// プレイヤー側ユニット(1人)の前面にエフェクトを描画します
	/// </summary>
	/// <param name="targets">描画対象ユニット</param>
	public void PlayForSolo (List<BattleUnit> targets, string fileName, List<SizeType> sizeTypes, Action playEndCallback = null)
	{
		// Targets and size types are paired by index. A null list or unequal counts plays nothing
		// and calls the callback at once.
		if (targets == null || sizeTypes == null || targets.Count != sizeTypes.Count) {
			if (playEndCallback != null) {

				playEndCallback ();
			}
			return;
		}

		var screens = new List<GameObject> ();
		
		// 1対複数対応
		for(var i=0; i<targets.Count; i++)
		{
			var target = targets[i];
			var sizeType = sizeTypes [i];

			// Only EnemyMapM and PlayerMapM keep this zero origin; every other size type is placed
			// at its unit.
			var originPos = Vector3.zero;

			// マップ上に描画かどうかの判定
			if (sizeType != SizeType.EnemyMapM && sizeType != SizeType.PlayerMapM) {
				var skeleton = target.GetComponent<SkeletonAnimation> ();
				// With full skeleton data, the origin is the unit's root bone converted to world
				// space, and it stays zero if that bone is missing. Without usable skeleton data,
				// the unit's transform position is used instead.
				if (skeleton && skeleton.state != null && skeleton.state.Data != null && skeleton.state.Data.SkeletonData != null) {
					var rootBone = skeleton.state.Data.SkeletonData.FindBone ("root");
					if (rootBone != null) {
						originPos = target.transform.TransformPoint (new Vector3 (rootBone.X, rootBone.Y, 0));
					}
				} else {
					originPos = target.transform.position;
				}
			}

			var screen = GetReusableScreen ();

			var mesh = screen.GetComponent<MeshFilter> ().mesh;
			mesh.vertices = CalcVertices (originPos, sizeType);
			mesh.RecalculateBounds ();
			
			screens.Add (screen);
		}

		// A single coroutine drives every screen from this call, so all targets show the same
		// movie at the same time.
		StartCoroutine (_Play (screens, fileName, playEndCallback));
	}
	
	void Awake ()
	{
		AllocScreenPool (8);
	}

	/// <summary>
	/// スクリーンのプーリングサイズを変更します
	/// </summary>
	/// <param name="amount">個数</param>
	void AllocScreenPool (int amount)
	{
		// Pooled screens are destroyed before the pool is refilled, so it ends with exactly amount
		// idle screens.
		while (screenPool.Count > 0) {
			Destroy (screenPool.Dequeue ());
		}
		screenPool.Clear ();

		for (var i = 0; i < amount; ++i) {
			var screen = CreateScreen ();
			screenPool.Enqueue (screen);
		}
	}

	/// <summary>
	/// スクリーンを新規作成する
	/// </summary>
	GameObject CreateScreen ()
	{
		var screen = new GameObject ("SS EFF Screen");
		screen.transform.parent = transform;
		// New screens start inactive under this object; _Play activates them only after it sets
		// their movie material.
		screen.SetActive (false);

		var mf = screen.AddComponent<MeshFilter> ();
		screen.AddComponent<MeshRenderer> ();

		var mesh = new Mesh ();
		mesh.name = "SS EFF Screen Mesh";
		mesh.vertices = defaultVertices;
		mesh.triangles = defaultTriangles;
		mesh.uv = defaultUvs;
		mesh.RecalculateNormals ();

		mf.sharedMesh = mesh;

		return screen;
	}

	/// <summary>
	/// 再利用可能なスクリーンを取得する（内部で必要であれば新規作成する）
	/// </summary>
	GameObject GetReusableScreen ()
	{
		return (screenPool.Count > 0) ? screenPool.Dequeue () : CreateScreen ();
	}

	/// <summary>
	/// 指定位置に配置されたスクリーンの角座標を取得する
	/// </summary>
	/// <param name="rootPos">基準位置</param>
	Vector3[] CalcVertices (Vector3 rootPos, SizeType sizeType)
	{
		// Example for EnemySoloM (12.5, 12.5, -1.8) at origin (0, 0, 0): the half width is 6.25,
		// so the corners are (6.25, 10.7), (-6.25, -1.8), (-6.25, 10.7) and (6.25, -1.8), each at
		// z -0.45.
		var vertices = new Vector3[4];

		var size = sizeMap [sizeType];
		var halfSizeX = size.x / 2;

		vertices [0] = new Vector3 (rootPos.x + halfSizeX, rootPos.y + size.y + size.z, rootPos.z + SCREEN_OFFSET_Z);
		vertices [1] = new Vector3 (rootPos.x - halfSizeX, rootPos.y + size.z, rootPos.z + SCREEN_OFFSET_Z);
		vertices [2] = new Vector3 (rootPos.x - halfSizeX, rootPos.y + size.y + size.z, rootPos.z + SCREEN_OFFSET_Z);
		vertices [3] = new Vector3 (rootPos.x + halfSizeX, rootPos.y + size.z, rootPos.z + SCREEN_OFFSET_Z);

		return vertices;
	}

	IEnumerator _Play (List<GameObject> screens, string fileName, Action playEndCallback)
	{
		if (screens == null || screens.Count <= 0) {
			if (playEndCallback != null) {
				playEndCallback ();
			}
			yield break;
		}

		// A new player component is added for each play and destroyed on every exit path, so plays
		// running at the same time each have their own player.
		var plyer = gameObject.AddComponent<CriManaPlayer> ();
		plyer.flipLeftRight = false;
		plyer.flipTopBottom = false;
		plyer.playOnStart = false;
		plyer.loop = false;
		plyer.additiveMode = true;
		plyer.volume = AudioPlayer.GetInstance ().VolumeSE;
		plyer.SetFile (null, fileName, CriManaPlayer.SetMode.New);
		plyer.Prepare ();

		// Polls once per frame until the prepared movie is Ready. Error or Stop instead releases
		// the player and the screens and ends with the callback.
		while (true) {
			var status = plyer.status;
			if (status == CriManaPlayer.Status.Ready) {
				break;
			} else if (status == CriManaPlayer.Status.Error) {
				Destroy (plyer);

				// プレイヤーエラーの場合は後始末後すぐに終了
				screens.ForEach (e => {
					e.SetActive (false);
					screenPool.Enqueue (e);
				});

				if (playEndCallback != null) {
					playEndCallback ();
				}

				yield break;
			} else if (status == CriManaPlayer.Status.Stop) {
				Destroy (plyer);

				screens.ForEach (e => {
					e.SetActive (false);
					screenPool.Enqueue (e);
				});

				if (playEndCallback != null) {
					playEndCallback ();
				}

				yield break;
			}

			yield return null;
		}

		// Each screen gets the movie material before it is activated.
		plyer.Play ();
		screens.ForEach (e => {
			var renderer = e.GetComponent<MeshRenderer> ();
			renderer.material = plyer.movieMaterial;
			e.SetActive (true);
		});
		
		// Polls each frame until PlayEnd. An Error here is cleaned up the same way as one during
		// preparation.
		while (true) {
			var status = plyer.status;
			if (status == CriManaPlayer.Status.PlayEnd) {
				break;
			} else if (status == CriManaPlayer.Status.Error) {
				Destroy (plyer);

				// プレイヤーエラーの場合は後始末後すぐに終了
				screens.ForEach (e => {
					e.SetActive (false);
					screenPool.Enqueue (e);
				});

				if (playEndCallback != null) {
					playEndCallback ();
				}

				yield break;
			}

			yield return null;
		}

		// Every path through _Play calls the callback exactly once, and this normal ending does so
		// only after the screens are back in the pool.
		Destroy (plyer);
		screens.ForEach (e => {
			e.SetActive (false);
			screenPool.Enqueue (e);
		});
		
		if (playEndCallback != null) {
			playEndCallback ();
		}
	}
}

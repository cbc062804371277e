/*
 * Moves the main camera along animated position and look-target paths during a battle. Awake sets
 * up the camera and builds two child objects, each with a legacy Animation component holding four
 * named clips. Change starts a sequence by crossfading into one clip and queueing the next, and
 * points the two followed transforms at those children. LateUpdate then copies the position and
 * aims the camera each frame. An optional callback fires once when the first clip of a sequence
 * ends, or earlier if Change is called again.
 */
using UnityEngine;

public class BattleCameraWork : MonoBehaviour
{
	public enum WorkType
	{
		None,
		StartToNormal,
		ToBoss
	}

	public WorkType Work { get; private set; }

	[SerializeField] AnimationClip camStartClip;
	[SerializeField] AnimationClip lookStartClip;

	[SerializeField] AnimationClip camNormalClip;
	[SerializeField] AnimationClip lookNormalClip;

	[SerializeField] AnimationClip camNormalToBossClip;
	[SerializeField] AnimationClip lookNormalToBossClip;

	[SerializeField] AnimationClip camBossClip;
	[SerializeField] AnimationClip lookBossClip;

	GameObject nearNormal = null;
	GameObject nearBoss = null;

	public GameObject FieldObj
	{
		set
		{
			// FindChild looks only at direct children and returns the first whose name contains
			// the pattern. A null or unmatched field leaves these null, and then the near-object
			// toggles in Change and HydeField are skipped.
			nearNormal = FindChild(value, "near_n");
			nearBoss = FindChild(value, "near_b");
		}
	}

	Camera mainCamera = null;
	float savedFieldOfView = 0f;
	GameObject cameraPosGo = null;
	Animation cameraPosAnime = null;
	GameObject cameraLookPosGo = null;
	Animation cameraLookPosAnime = null;

	Transform currentCameraTran = null;
	Transform currentLookTran = null;

	System.Action playEndCallback = null;

	public void Change( WorkType work, System.Action playEndCallback = null )
	{
		// This cancels any pending end callback or HydeField from an earlier Change. The earlier
		// callback then runs at once, before it is replaced, so it is called exactly once.
		CancelInvoke();
		CallPlayEndCallback();

		this.playEndCallback = playEndCallback;

		switch ( work )
		{
			case WorkType.None:
				// Every case uses the Animation components created in Awake, so Change must not be
				// called before Awake.
				cameraPosAnime.Stop();
				cameraLookPosAnime.Stop();
				currentCameraTran = null;
				currentLookTran = null;
				break;

			case WorkType.StartToNormal:
				cameraPosAnime.CrossFade( "cam_start", 0.2f );
				// The queued normal loop starts after cam_start finishes. The end callback is
				// timed to camStartClip.length, so it marks the end of the start clip, not of the
				// normal clip.
				cameraPosAnime.CrossFadeQueued( "cam_normal", 0.4f );
				currentCameraTran = cameraPosGo.transform;

				cameraLookPosAnime.CrossFade( "cam_start_target", 0.2f );
				cameraLookPosAnime.CrossFadeQueued( "cam_normal_target", 0.4f );
				currentLookTran = cameraLookPosGo.transform;

				if ( nearNormal && nearBoss )
				{
					nearNormal.SetActive( true );
					nearBoss.SetActive( false );
				}

				Invoke( "CallPlayEndCallback", camStartClip.length );
				break;

			case WorkType.ToBoss:
				cameraPosAnime.CrossFade( "cam_normal~boss", 1.6f );
				// The boss clip is queued with no crossfade, so it begins as soon as the
				// transition clip ends.
				cameraPosAnime.PlayQueued( "cam_boss" );
				currentCameraTran = cameraPosGo.transform;

				cameraLookPosAnime.CrossFade( "cam_normal~boss_target", 1.6f );
				cameraLookPosAnime.PlayQueued( "cam_boss_target" );
				currentLookTran = cameraLookPosGo.transform;

				Invoke( "CallPlayEndCallback", camNormalToBossClip.length );
				// The near-field swap uses a fixed 2 second delay, independent of the transition
				// clip's length. A later Change cancels it.
				Invoke( "HydeField", 2f );
				break;
		}

		Work = work;
	}

	void Awake()
	{
		Work = WorkType.None;

		mainCamera = Camera.main;
		// Only the field of view is put back in OnDestroy. The projection and clip-plane changes
		// below stay on the camera.
		savedFieldOfView = mainCamera.fieldOfView;

		mainCamera.orthographic = false;
		mainCamera.fieldOfView = 51f;
		mainCamera.nearClipPlane = 0.3f;
		mainCamera.farClipPlane = 1000f;

		cameraPosGo = new GameObject( "Camera Pos" );
		cameraPosGo.transform.parent = transform;
		cameraPosAnime = cameraPosGo.AddComponent<Animation>();
		// These names must match the strings passed to CrossFade and PlayQueued in Change.
		cameraPosAnime.AddClip( camStartClip, "cam_start" );
		cameraPosAnime.AddClip( camNormalClip, "cam_normal" );
		cameraPosAnime.AddClip( camNormalToBossClip, "cam_normal~boss" );
		cameraPosAnime.AddClip( camBossClip, "cam_boss" );

		cameraLookPosGo = new GameObject( "Camera Look Pos" );
		cameraLookPosGo.transform.parent = transform;
		cameraLookPosAnime = cameraLookPosGo.AddComponent<Animation>();
		cameraLookPosAnime.AddClip( lookStartClip, "cam_start_target" );
		cameraLookPosAnime.AddClip( lookNormalClip, "cam_normal_target" );
		cameraLookPosAnime.AddClip( lookNormalToBossClip, "cam_normal~boss_target" );
		cameraLookPosAnime.AddClip( lookBossClip, "cam_boss_target" );
	}

	void OnDestroy()
	{
		if ( mainCamera )
		{
			mainCamera.fieldOfView = savedFieldOfView;
			mainCamera = null;
		}

		cameraPosAnime = null;
		cameraLookPosAnime = null;
		if ( cameraPosGo ) Destroy( cameraPosGo );
		if ( cameraLookPosGo ) Destroy( cameraLookPosGo );
		currentCameraTran = null;
		currentLookTran = null;
		playEndCallback = null;

		nearNormal = null;
		nearBoss = null;
	}

	void LateUpdate()
	{
		// Nothing moves until Change selects a sequence, and None clears both transforms so the
		// camera stays where it was left.
		if ( currentCameraTran )
		{
			mainCamera.transform.position = currentCameraTran.position;
		}

		if ( currentLookTran )
		{
			// LookAt comes after the position copy, so the orientation is computed from this
			// frame's position.
			mainCamera.transform.LookAt( currentLookTran );
		}
	}

	void CallPlayEndCallback()
	{
		if ( playEndCallback != null )
		{
			System.Action callback = playEndCallback;
			// The field is cleared before the call. A callback that calls Change therefore does
			// not run itself again through Change's own CallPlayEndCallback.
			playEndCallback = null;
			callback();
		}
	}

	void HydeField()
	{
		if ( nearNormal && nearBoss )
		{
			nearNormal.SetActive( false );
			nearBoss.SetActive( true );
		}
	}

	GameObject FindChild( GameObject go, string pattern )
	{
		if ( go == null ) return null;

		for ( int i = 0; i < go.transform.childCount; i++ )
		{
			Transform child = go.transform.GetChild( i );
			if ( child.gameObject.name.Contains( pattern ) )
			{
				return child.gameObject;
			}
		}

		return null;
	}
}

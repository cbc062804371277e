/*
 * Builds a movie player from a prefab in Resources and plays one file. When playback ends, the
 * optional callback runs and then the player's GameObject removes itself, so each PlayMovie call
 * makes a player that cleans itself up.
 */
using UnityEngine;


public class MoviePlayer : MonoBehaviour
{
	private const string USM_PLAYER_PATH = "PageCommon/MoviePlayer";

	[SerializeField]
	private UIUSMPlayer usmPlayer;


	/// <summary>
	/// ムービープレイヤーの構築して、ムービーを再生します。
	/// </summary>
	/// <param name="filePath">再生したいファイルの絶対パス</param>
	public static void PlayMovie(string filePath, System.Action finishCallback)
	{
		GameObject ret = UnityEngine.Resources.Load(USM_PLAYER_PATH) as GameObject;
		MoviePlayer playerClass = U.Instantiate(ret).GetComponent<MoviePlayer>();
		playerClass.Play(filePath, finishCallback);
	}
	
	
	/// <summary>
	/// ムービーを再生します。
	/// </summary>
	/// <param name="filePath">再生したいファイルの絶対パス</param>
	public void Play( string filePath, System.Action finishCallback)
	{
		usmPlayer.Play(filePath, () =>
		{
			// A null callback is allowed; then only the cleanup below runs.
			if (finishCallback != null) { finishCallback(); }

			// Runs after the callback, so the callback still sees this player alive.
			Destroy(this.gameObject);
		});
	}
}

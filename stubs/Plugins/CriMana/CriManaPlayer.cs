// CRI Mana stand-in (not CRI Middleware's player): a movie component that goes Stop → Prep → Ready → Playing → PlayEnd over the engine's time; the movie is a blank picture of a set length.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public enum Status { Stop, Prep, Ready, Playing, PlayEnd, Error }
	public enum SetMode { New, Append }

	public class MovieInfo
	{
		public uint width, height;
	}

	/// <summary>Length of each movie file: the files' pictures are not decoded.</summary>
	public const float MovieSeconds = 1f;
	const int MovieSize = 256;

	public bool flipLeftRight, flipTopBottom, playOnStart, loop, additiveMode;
	public float volume = 1f;
	public Status status { get; private set; }
	public Material movieMaterial { get; private set; }
	public MovieInfo movieInfo { get; private set; }

	readonly List<string> files = new List<string>();
	float playTime;

	/// <summary>Sets the movie file (New) or adds one to be played after it (Append); the binder is not used.</summary>
	public void SetFile(object binder, string moviePath, SetMode setMode = SetMode.New)
	{
		if (setMode == SetMode.New) files.Clear();
		files.Add(moviePath);
	}

	/// <summary>Reads the files' headers: Ready in the next frame, or Error when a file is missing.</summary>
	public void Prepare()
	{
		if (status != Status.Stop && status != Status.PlayEnd) return;
		status = Status.Prep;
		StartCoroutine(Preparing());
	}
	IEnumerator Preparing()
	{
		yield return null;
		if (status != Status.Prep) yield break;
		if (files.Count == 0 || files.Exists(f => string.IsNullOrEmpty(f) || !File.Exists(f)))
		{
			Debug.LogError("CriManaPlayer: movie file not found " + string.Join(", ", files.ToArray()));
			status = Status.Error;
			yield break;
		}
		movieInfo = new MovieInfo { width = MovieSize, height = MovieSize };
		movieMaterial = new Material(Shader.Find("CriMana/Movie")) { mainTexture = new Texture2D(MovieSize, MovieSize) };
		status = Status.Ready;
	}

	public void Play()
	{
		if (status == Status.Stop || status == Status.PlayEnd) Prepare();
		if (status == Status.Error) return;
		StartCoroutine(Playing());
	}
	IEnumerator Playing()
	{
		while (status == Status.Prep) yield return null;
		if (status != Status.Ready) yield break;
		status = Status.Playing;
		playTime = 0f;
		// the engine counts as busy while the movie plays
		yield return new WaitWhile(() => status == Status.Playing);
	}

	void Update()
	{
		if (status != Status.Playing) return;
		playTime += Time.deltaTime;
		float length = MovieSeconds * files.Count;
		if (playTime < length) return;
		if (loop) playTime -= length;
		else status = Status.PlayEnd;
	}

	public void Stop()
	{
		StopAllCoroutines();
		status = Status.Stop;
	}

	void Start()
	{
		if (playOnStart && status == Status.Stop && files.Count > 0) Play();
	}
}

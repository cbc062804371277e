// SoundManagerPro stand-in (not the maker's library): music connections, saved sound effects in groups, volumes, play and stop, on the engine stand-in's AudioSources (silent).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A level's music: the clips it plays.</summary>
public class SoundConnection
{
	public SoundConnection(string level, params AudioClip[] songs) { this.level = level; soundsToPlay = songs; }
	public string level;
	public AudioClip[] soundsToPlay;
}

/// <summary>
/// One music source that plays a connection's clip looping at the music volume, and a pool of sources for sound
/// effects, each found by clip name among the saved ones and played at the volume given (or the effects volume).
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager instance;
	readonly List<SoundConnection> connections = new List<SoundConnection>();
	readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	readonly Dictionary<string, List<AudioClip>> groups = new Dictionary<string, List<AudioClip>>();
	readonly List<AudioSource> sfxSources = new List<AudioSource>();
	AudioSource music;
	float volumeMusic = 1f, volumeSFX = 1f;

	public static SoundManager Instance
	{
		get
		{
			if (!instance)
			{
				var go = new GameObject("SoundManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SoundManager>();
				instance.music = go.AddComponent<AudioSource>();
				instance.music.playOnAwake = false;
			}
			return instance;
		}
	}

	// ---- music ----
	public static SoundConnection CreateSoundConnection(string level, params AudioClip[] songs) { return new SoundConnection(level, songs); }
	/// <summary>Adds the connection, replacing one for the same level.</summary>
	public static void AddSoundConnection(SoundConnection connection)
	{
		RemoveSoundConnectionForLevel(connection.level);
		Instance.connections.Add(connection);
	}
	public static void RemoveSoundConnectionForLevel(string level) { Instance.connections.RemoveAll(c => c.level == level); }
	/// <summary>The connection's index, or -1 when none is for the level.</summary>
	public static int SoundConnectionsContainsThisLevel(string level) { return Instance.connections.FindIndex(c => c.level == level); }

	/// <summary>Plays the level's first clip looping on the music source; an unknown level plays nothing.</summary>
	public static void PlayConnection(string level, bool restartIfPlaying)
	{
		var m = Instance;
		var c = m.connections.Find(x => x.level == level);
		if (c == null || c.soundsToPlay == null || c.soundsToPlay.Length == 0)
		{
			Debug.LogWarning("SoundManager: no connection for " + level);
			return;
		}
		if (!restartIfPlaying && m.music.isPlaying && m.music.clip == c.soundsToPlay[0]) return;
		m.music.clip = c.soundsToPlay[0];
		m.music.loop = true;
		m.music.volume = m.volumeMusic;
		m.music.Play();
	}
	public static void StopMusic() { Instance.music.Stop(); }
	public static void SetVolumeMusic(float volume) { Instance.volumeMusic = volume; Instance.music.volume = volume; }

	// ---- sound effects ----
	public static void SetVolumeSFX(float volume) { Instance.volumeSFX = volume; }
	public static void SaveSFX(params AudioClip[] clips)
	{
		foreach (var clip in clips) if (clip != null) Instance.clips[clip.name] = clip;
	}
	/// <summary>Saves the clip and puts it in the group.</summary>
	public static void SaveSFX(AudioClip clip, string groupName)
	{
		if (clip == null) return;
		SaveSFX(clip);
		List<AudioClip> g;
		if (!Instance.groups.TryGetValue(groupName, out g)) Instance.groups[groupName] = g = new List<AudioClip>();
		if (!g.Contains(clip)) g.Add(clip);
	}
	public static bool IsAlreadyLoadedGroup(string groupName) { List<AudioClip> g; return Instance.groups.TryGetValue(groupName, out g) && g.Count > 0; }
	public static AudioClip[] LoadAllFromGroup(string groupName) { List<AudioClip> g; return Instance.groups.TryGetValue(groupName, out g) ? g.ToArray() : new AudioClip[0]; }

	/// <summary>Forgets every saved effect and group.</summary>
	public static void DeleteSFX() { Instance.clips.Clear(); Instance.groups.Clear(); }
	/// <summary>Forgets these effects; a group left empty goes too.</summary>
	public static void DeleteSFX(AudioClip[] clips)
	{
		var m = Instance;
		foreach (var clip in clips)
		{
			if (clip == null) continue;
			AudioClip saved;
			if (m.clips.TryGetValue(clip.name, out saved) && saved == clip) m.clips.Remove(clip.name);
			foreach (var g in m.groups.Values) g.Remove(clip);
		}
		foreach (var key in m.groups.Where(kv => kv.Value.Count == 0).Select(kv => kv.Key).ToList()) m.groups.Remove(key);
	}

	/// <summary>
	/// Plays a saved effect on a free source after the delay, at the volume given; float.MaxValue means the effects volume.
	/// Returns the source, or null when no effect of that name is saved.
	/// </summary>
	public static AudioSource PlaySFX(string clipName, bool looping, float delay, float volume)
	{
		var m = Instance;
		AudioClip clip;
		if (clipName == null || !m.clips.TryGetValue(clipName, out clip) || clip == null)
		{
			Debug.LogWarning("SoundManager: no sound effect " + clipName);
			return null;
		}
		var source = m.sfxSources.Find(s => s && !s.isPlaying);
		if (source == null)
		{
			source = m.gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			m.sfxSources.Add(source);
		}
		source.clip = clip;
		source.loop = looping;
		source.volume = volume == float.MaxValue ? m.volumeSFX : volume;
		source.PlayDelayed(delay);
		return source;
	}

	/// <summary>Stops the music and every effect.</summary>
	public static void Stop()
	{
		var m = Instance;
		m.music.Stop();
		foreach (var s in m.sfxSources) if (s) s.Stop();
	}
}

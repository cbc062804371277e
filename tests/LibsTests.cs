/*
 * Checks engine-level parts one at a time: a Spine unit's one-shot motion, audio volumes taken
 * from settings, the gacha animation's wait for a tap, and scenario playback from the main scene.
 * Each test starts from Engine.Reset, or from BootMain. Time then moves forward only through
 * RunFor, RunUntilIdle and Send, so every timing the tests check is exact.
 */
using System;
using System.IO;
using System.Linq;
using SQLiteKit.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LibsTests
{
	[Fact]
	public void OneShotCharacterMotionCallsBackAtItsEndThenTheUnitReturnsToItsDefaultLoop ()
	{
		Engine.Reset ();
		var unit = SpineUnit.Create ("unit");
		unit.Init (ScriptableObject.CreateInstance<SkeletonDataAsset> ());
		unit.SetDefaultAnimation ("breath");
		int finished = 0;
		Assert.NotNull (unit.SetAnimation ("attack", false, () => finished++));

		// Half a second in, the attack has not ended; after another 0.6 s, so 1.1 s in all, its
		// callback has run exactly once.
		Engine.RunFor (0.5f);
		Assert.Equal (0, finished);
		Engine.RunFor (0.6f);
		Assert.Equal (1, finished);
		var current = unit.GetComponent<SkeletonAnimation> ().state.GetCurrent (0);
		Assert.Equal ("breath", current.Animation.Name);
		Assert.True (current.Loop);
		// Two more seconds of the breath loop do not call back again, so the callback belongs only
		// to the one-shot motion.
		Engine.RunFor (2f);
		Assert.Equal (1, finished);
	}

	[Fact]
	public void VoiceAndBgmArePlayedAtTheVolumesFromTheSettings ()
	{
		Engine.Reset ();
		// Drops any player left by an earlier test, so GetInstance builds a new one that uses this
		// test's loaders.
		AudioPlayer.DestoryInstance ();
		var player = AudioPlayer.GetInstance ();
		var settings = new SettingInfo (0.3f, 0.6f, 0.8f, SettingInfo.QualitySetting.Low);
		player.VolumeBGM = settings.BgmVolume;
		player.VolumeSE = settings.SeVolume;
		player.VolumeVoice = settings.VoiceVolume;
		// Both loaders call done right away, so the sources already exist when SoundManager is
		// read. The voice loader returns two clips, and the test expects the first one to be
		// playing.
		player.voiceLoader = (id, done, fail) => done (new[] { Clip ("character_voice_12_005"), Clip ("character_voice_12_006") });
		player.bgmLoader = (id, done) => done (Clip ("bgm_0007"));

		player.PlayVoice (12, 5UL);
		player.PlayBGM (7UL);

		var sources = SoundManager.Instance.GetComponents<AudioSource> ();
		var voice = sources.Single (s => s.clip != null && s.clip.name == "character_voice_12_005");
		Assert.True (voice.isPlaying);
		// The voice plays at 0.8 and the BGM at 0.3, the third and first settings values.
		Assert.Equal (0.8f, voice.volume);
		var bgm = sources.Single (s => s.clip != null && s.clip.name == "bgm_0007");
		Assert.True (bgm.isPlaying && bgm.loop);
		Assert.Equal (0.3f, bgm.volume);
		Assert.Equal (7UL, player.CurrentBGM);
		// A new BGM volume reaches a source that is already playing.
		player.VolumeBGM = 0.1f;
		Assert.Equal (0.1f, bgm.volume);
		player.StopAll ();
		Assert.False (bgm.isPlaying);
		Assert.Equal (AudioPlayer.BGM_ID_NONE, player.CurrentBGM);
	}

	/// <summary>
	/// Three seconds of mono audio at 44100 Hz is 132300 samples.
	/// </summary>
	static AudioClip Clip (string name) { return AudioClip.Create (name, 44100 * 3, 1, 44100, false); }

	[Fact]
	public void GachaAnimationWaitsForATapAfterItsOpeningThenPlaysToItsEnd ()
	{
		Engine.Reset ();
		var go = (GameObject)UnityEngine.Object.Instantiate (Assets.NewPrefab ("gacha_animation_object"));
		var player = go.AddComponent<GachaAnimationPlayer> ();
		int finished = 0;
		player.finishCallback = () => finished++;
		player.PlaySingle (GachaAnimationPlayer.AnimationType.CHARACTER, new GachaAnimationPlayer.GachaItem (3, "item", false, new Texture2D (4, 4)));

		// Idle is reached with the finish callback not yet run, so the animation is held after its
		// opening. The enabled collider is what takes the tap.
		Assert.True (Engine.RunUntilIdle ());
		Assert.Equal (0, finished);
		var touch = go.GetComponent<BoxCollider> ();
		Assert.True (touch.enabled);

		// Sending OnMouseDown to the object by its name acts as the tap that lets the animation
		// play to its end.
		Assert.True (Engine.Send (go.name, "OnMouseDown"));
		Assert.True (Engine.RunUntilIdle ());
		Assert.Equal (1, finished);
	}

	/// <summary>The main scene laid out as the start lays it out (see PagesTests), up to the title page.</summary>
	static MainCtrl BootMain ()
	{
		return TestData.OpenMainScene ("libs-tests");
	}

	[Fact]
	public void ScenarioStartedByScenarioCtrlReachesItsEndCallback ()
	{
		var main = BootMain ();
		main.Scenario.Init ();
		// The engine starts only once frames run, which is why IsEngineStarted is checked after
		// this call.
		Engine.RunUntilIdle ();
		Assert.True (main.Scenario.IsEngineStarted);
		bool? normallyEnded = null;
		// These starting values make the asserts prove that the callback ran, reporting ok with a
		// null detail.
		string error = "not called";
		main.Scenario.StartScenario (1, (ok, detail) => { normallyEnded = ok; error = detail; });
		Assert.True (main.Scenario.IsPlaying);
		Engine.RunUntilIdle ();
		Assert.True (normallyEnded);
		Assert.Null (error);
		Assert.False (main.Scenario.IsPlaying);
	}
}

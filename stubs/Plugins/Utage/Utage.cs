// Utage stand-in (not the maker's ADV engine): boot, jump to a scenario label, end of scenario, backlog data, the novel text. Scenario data are blank placeholders, so a started scenario runs to its end.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
	/// <summary>The UI the engine drives (the game derives its scenario page from it).</summary>
	public class AdvUiManager : MonoBehaviour { }
	public class AdvLayerManager : MonoBehaviour { }
	public class AdvTransitionManager : MonoBehaviour { }

	/// <summary>A scenario: its label (a placeholder has no pages).</summary>
	public class AdvScenarioData
	{
		public AdvScenarioData(string label) { Label = label; }
		public string Label { get; private set; }
	}

	/// <summary>The scenarios read at boot, by label. The boot's scenario files are placeholders, so every label is there once booted.</summary>
	public class AdvDataManager
	{
		readonly Dictionary<string, AdvScenarioData> scenarios = new Dictionary<string, AdvScenarioData>();
		internal bool booted;

		public bool IsLoadEndScenarioLabel(string label) { return FindScenarioData(label) != null; }
		public AdvScenarioData FindScenarioData(string label)
		{
			if (!booted || string.IsNullOrEmpty(label)) return null;
			AdvScenarioData s;
			if (!scenarios.TryGetValue(label, out s)) scenarios[label] = s = new AdvScenarioData(label);
			return s;
		}
	}

	/// <summary>One line of the backlog.</summary>
	public class AdvBacklog
	{
		public AdvBacklog(string text, string characterName, string voiceFile) { Text = text; CharacterName = characterName; VoiceFile = voiceFile; }
		public string Text { get; private set; }
		public string CharacterName { get; private set; }
		public string VoiceFile { get; private set; }
		public bool IsVoice { get { return !string.IsNullOrEmpty(VoiceFile); } }
	}

	/// <summary>The message window's text.</summary>
	public class UguiNovelText : UnityEngine.UI.Text { }

	/// <summary>
	/// The scenario engine. BootFromCsv reads the boot settings (placeholders: done in the next frame); JumpScenario plays
	/// the scenario at a label (a placeholder has no pages: it ends after a second of the engine's time, as a short scene), then IsEndScenario is true.
	/// </summary>
	public class AdvEngine : MonoBehaviour
	{
		readonly AdvDataManager dataManager = new AdvDataManager();
		AdvUiManager uiManager;
		Coroutine playing;

		public AdvDataManager DataManager { get { return dataManager; } }
		public AdvLayerManager LayerManager { get { return GetComponentInChildren<AdvLayerManager>() ?? gameObject.AddComponent<AdvLayerManager>(); } }
		public AdvTransitionManager TransitionManager { get { return GetComponentInChildren<AdvTransitionManager>() ?? gameObject.AddComponent<AdvTransitionManager>(); } }
		public bool IsStarted { get; private set; }
		public bool IsWaitBootLoading { get; private set; }
		public bool IsEndScenario { get; private set; }

		public void BootFromCsv(string url)
		{
			IsStarted = true;
			IsWaitBootLoading = true;
			StartCoroutine(Boot());
		}
		IEnumerator Boot()
		{
			yield return null;
			dataManager.booted = true;
			IsWaitBootLoading = false;
		}

		public void InitOnCreate(AdvLayerManager layerManager, AdvTransitionManager transitionManager, AdvUiManager uiManager)
		{
			this.uiManager = uiManager;
		}

		public void JumpScenario(string label)
		{
			var scenario = dataManager.FindScenarioData(label);
			if (scenario == null) { Debug.LogError("Utage: scenario not found " + label); return; }
			if (playing != null) StopCoroutine(playing);
			IsEndScenario = false;
			playing = StartCoroutine(Play(scenario));
		}
		IEnumerator Play(AdvScenarioData scenario)
		{
			yield return new WaitForSeconds(1f);
			EndScenario();
		}

		public void EndScenario()
		{
			if (playing != null) StopCoroutine(playing);
			playing = null;
			IsEndScenario = true;
		}

		/// <summary>Forgets the scenario in progress and the UI it drove.</summary>
		public void Clear()
		{
			EndScenario();
			uiManager = null;
		}
	}

	public static class AssetFileManager
	{
		/// <summary>Deletes the scenario files cached on the device (none are kept by the stand-in).</summary>
		public static void DeleteCacheFileAll() { }
	}
}

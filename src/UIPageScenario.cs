using UnityEngine;

/// <summary>
/// Scenario page: the UI that the scenario engine (Utage) drives, with the camera that shows the
/// foreground characters. Hidden while the scenario loads, shown by Open.
/// </summary>
public class UIPageScenario : Utage.AdvUiManager
{
	[SerializeField] private Camera foregroundCharaCamera;

	private Utage.AdvEngine engine;

	public Camera ForegroundCharaCamera
	{
		get { return foregroundCharaCamera; }
	}

	public void Setup(Utage.AdvEngine engine)
	{
		this.engine = engine;
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}
}

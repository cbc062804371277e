using UnityEngine;

/// <summary>
/// Title page: shows the player code and the application version. Its buttons post the title
/// events (game start, data transfer, cache clear); game start shows only after ShowGameStart.
/// </summary>
public class UIPageTitle : MonoBehaviour
{
	[SerializeField] private UILabel playerCodeLabel;
	[SerializeField] private UILabel versionLabel;
	[SerializeField] private EventButton gameStartButton;
	[SerializeField] private EventButton dataTransferButton;
	[SerializeField] private EventButton clearCacheButton;

	private void Awake()
	{
		gameStartButton.SetArgs(new string[] { "TitleGameStartClick" });
		dataTransferButton.SetArgs(new string[] { "TitleDataTransferClick" });
		clearCacheButton.SetArgs(new string[] { "TitleClearCacheClick" });
		gameStartButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// A null player code (no account yet) leaves the code label empty.
	/// </summary>
	public void Setup(string playerCode, string version)
	{
		playerCodeLabel.text = playerCode;
		versionLabel.text = version;
	}

	public void ShowGameStart()
	{
		gameStartButton.gameObject.SetActive(true);
	}
}

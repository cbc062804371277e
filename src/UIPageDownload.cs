/*
 * Shows download progress for DownloadCtrl: a percentage label and slider, the loading type, a
 * cycling "Loading" text, a localized warning and the tips carousel, which also receives swipes.
 * Tapping plays a random preinstalled voice clip.
 */
using UnityEngine;

public class UIPageDownload : MonoBehaviour
{
    [SerializeField]
    private UILabel progressLabel;

    [SerializeField]
    private UISlider progressSlider;

    [SerializeField]
    private UILabel warningLabel;

    [SerializeField]
    private UILabel loadingLabelFront;

    [SerializeField]
    private UILabel loadingLabelBack;

    [SerializeField]
    private UIDownloadingTips downloadingTips;

    AudioClip[] voices;
    int loadingIndex = 0;

    string[] loadingStrings = new string[]
    {
        "Loading.",
        "Loading..",
        "Loading...",
    };

    void Start()
    {
        voices = Resources.LoadAll<AudioClip>("PreinstalledSounds/LoadingCall");
        warningLabel.text = Localization.Get("DIC_DOWNLOAD_WARNING");
    }

    public void SetupTips(CharacterTipsInfo[] infos)
    {
        this.downloadingTips.SetupTips(infos);
    }

    /// <summary>接続中アニメーション</summary>
    public void SetupLoadingLabel()
    {
        // Calls UpdateLoadingLabel at once and every half second by method name, so renaming that
        // method stops the animation.
        this.InvokeRepeating("UpdateLoadingLabel", 0f, 0.5f);
    }

    void UpdateLoadingLabel()
    {
        this.loadingLabelBack.text = this.loadingStrings[this.loadingIndex];
        // Wraps after the last string: 0, 1, 2, 0, and so on.
        this.loadingIndex = (this.loadingIndex == this.loadingStrings.Length - 1) ? 0 : this.loadingIndex + 1;
    }

    /// <summary>DownloadCtrl の 進捗表示</summary>
    public void UpdateLabel(float progressRate, string loadingType, string contents = null)
    {
        // Prints the rate as a whole-number percentage right-aligned in at least three characters,
        // then contents; the slider gets the rate clamped to [0, 1].
        this.progressLabel.text = string.Format(
            "{0,3:P0} {1}",
            progressRate,
            contents
        );
        this.progressSlider.value = Mathf.Clamp01(progressRate);
        this.loadingLabelFront.text = loadingType;
    }

    public void UpdateWarningLabel(string text)
    {
        this.warningLabel.text = text;
    }

    public void OnSwipe(SwipeGesture gesture)
    {
        this.downloadingTips.OnSwipe(gesture);
    }

    public void OnClick()
    {
        // Does nothing when no clips were found; Random.Range with int bounds excludes the upper
        // bound, so the index stays in range.
        if (voices.Length > 0)
        {
            AudioClip voice = voices[Random.Range(0, voices.Length)];

            AudioSource.PlayClipAtPoint(voice, Vector3.zero, AudioPlayer.GetInstance().VolumeVoice);
        }
    }
}

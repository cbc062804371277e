/*
 * A settings dialog for three volume sliders and a low/high quality choice, which reports each
 * change through callbacks passed to Setup. Sliders report only when a drag finishes, passing the
 * dialog so the receiver can read BGM, SE or Voice. The quality buttons swap sprites and report
 * the new setting immediately. The profile button and the close button each run their handler and
 * then destroy the dialog. Awake wires every control before Setup stores the handlers, so Setup
 * must run before any control is used.
 */
using UnityEngine;

/// <summary>
/// 設定ダイアログ
/// </summary>
public class UIDialogSetting : UIDialogBase {
	private const string RES_PATH = "PageCommon/UIDialogSetting";

	[SerializeField] UISlider bgmSlider;
	[SerializeField] UISlider seSlider;
	[SerializeField] UISlider voiceSlider;
	[SerializeField] UIButton qualityLowButton;
	[SerializeField] UIButton qualityHighButton;
	[SerializeField] UIButton updatePlayerProfileButton;
	[SerializeField] UIButton closeButton;

	/// <summary>
	/// 音量が変更されたときの処理（引数は自身）
	/// </summary>
	System.Action<UIDialogSetting> onChangeBgmVolume;
	/// <summary>
	/// This and the Voice handler work like the BGM handler; each is invoked from its own slider's
	/// onDragFinished with this dialog as the argument.
	/// </summary>
	System.Action<UIDialogSetting> onChangeSeVolume;
	System.Action<UIDialogSetting> onChangeVoiceVolume;

	/// <summary>
	/// 画質設定がかわったとき（引数は新しい設定）
	/// </summary>
	System.Action<SettingInfo.QualitySetting> onChangeQualitySetting;

	/// <summary>
	/// プレイヤのプロフィールを更新する押下時処理
	/// </summary>
	System.Action updatePlayerProfileHandler;

	/// <summary>
	/// 閉じたときの処理
	/// </summary>
	System.Action<UIDialogSetting> onCloseHandler;

    /// <summary>ボタンで利用しているスプライトの名前</summary>
    string enableButtonSpriteName;
    
    /// <summary>ボタンで利用しているスプライトの名前</summary>
    string disableButtonSpriteName;
	
	/// <summary>BGMの音量.</summary>
	public float BGM { get { return bgmSlider.value; } }

	/// <summary>SEの音量.</summary>
	public float SE { get { return seSlider.value; } }

	/// <summary>Voiceの音量.</summary>
	public float Voice { get { return voiceSlider.value; } }

	/// <summary>画質設定.</summary>
	public SettingInfo.QualitySetting quality { get; private set; }

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogSetting Create(ResMng res){
		Object prefab = Resources.Load(RES_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogSetting>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		// The slider handlers are wired to onDragFinished only, so intermediate positions during a
		// drag are never reported.
		bgmSlider.onDragFinished = () => { onChangeBgmVolume(this); };
		seSlider.onDragFinished = () => { onChangeSeVolume(this); };
		voiceSlider.onDragFinished = () => { onChangeVoiceVolume(this); };
        // The sprite names are captured from the prefab here, before UpdateQualitySettingButtons
        // overwrites normalSprite. The low button's normal sprite becomes the selected look, and
        // the high button's disabled sprite becomes the unselected look.
        enableButtonSpriteName = qualityLowButton.normalSprite;
        disableButtonSpriteName = qualityHighButton.disabledSprite;
		qualityLowButton.onClick.Add(new EventDelegate(() => { SwitchQualitySetting(SettingInfo.QualitySetting.Low); }));
		qualityHighButton.onClick.Add(new EventDelegate(() => { SwitchQualitySetting(SettingInfo.QualitySetting.High); }));
		// Unlike the close path, this one destroys the dialog without calling onCloseHandler.
		updatePlayerProfileButton.onClick.Add(new EventDelegate(() => {
			updatePlayerProfileHandler();
			Destroy(gameObject);
		}));
		closeButton.onClick.Add(new EventDelegate(OnCloseButtonClick));
	}

    /// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Setup(float bgm, float se, float voice, SettingInfo.QualitySetting quality, System.Action<UIDialogSetting> onChangeBgmVolume, System.Action<UIDialogSetting> onChangeSeVolume, System.Action<UIDialogSetting> onChangeVoiceVolume, System.Action<SettingInfo.QualitySetting> onChangeQualitySetting, System.Action onClickUpdatePlayerProfile, System.Action<UIDialogSetting> onClose){
		// Slider values are assigned before the handlers are stored, and the handlers hang only
		// off onDragFinished, so restoring saved values reports nothing.
		bgmSlider.value = bgm;
		seSlider.value = se;
		voiceSlider.value = voice;
		this.quality = quality;
        // This reads the sprite names captured in Awake, so it depends on Awake having run first.
        UpdateQualitySettingButtons(quality);

		this.onChangeBgmVolume = onChangeBgmVolume;
		this.onChangeSeVolume = onChangeSeVolume;
		this.onChangeVoiceVolume = onChangeVoiceVolume;
		this.onChangeQualitySetting = onChangeQualitySetting;
		this.updatePlayerProfileHandler = onClickUpdatePlayerProfile;
		this.onCloseHandler = onClose;
	}

	/// <summary>
	/// 高画質、低画質設定に合わせてボタンのスプライトを更新する
	/// </summary>
	/// <param name="quality">Quality.</param>
	void UpdateQualitySettingButtons(SettingInfo.QualitySetting quality)
    {
        // For Low, the low button gets the enabled sprite and the high button the disabled one; a
        // value that is neither Low nor High leaves both buttons disabled-looking.
        qualityLowButton.normalSprite = (quality == SettingInfo.QualitySetting.Low) ? enableButtonSpriteName : disableButtonSpriteName;
        qualityHighButton.normalSprite = (quality == SettingInfo.QualitySetting.High) ? enableButtonSpriteName : disableButtonSpriteName;
	}

	/// <summary>
	/// 高画質、低画質を切り替える
	/// </summary>
	/// <param name="quality">新しく設定する画質設定</param>
	void SwitchQualitySetting(SettingInfo.QualitySetting quality)
	{
		// The sprites and the quality property update before the callback, so the handler sees the
		// new value. Clicking the already-selected button still reports the setting again.
		UpdateQualitySettingButtons(quality);
		this.quality = quality;
        this.onChangeQualitySetting(quality);
	}

	/// <summary>
	/// ダイアログの削除
	/// </summary>
	void OnCloseButtonClick(){
		onCloseHandler(this);
		Destroy(gameObject);
	}

    protected override void OnAndroidBackClick()
    {
        OnCloseButtonClick();
    }
}

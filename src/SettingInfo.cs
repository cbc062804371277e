/*
 * Holds an immutable snapshot of the audio volumes and the quality level. The frame rate is
 * derived from the quality through a fixed table.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct SettingInfo
{
    public float BgmVolume { get; private set; }
    public float SeVolume { get; private set; }
    public float VoiceVolume { get; private set; }
    public QualitySetting Quality { get; private set; }
    /// <summary>
    /// Looked up in the table: Low gives 30 and High gives 60. A quality value missing from the
    /// table throws KeyNotFoundException.
    /// </summary>
    public int CustomFrameRate { get { return CustomFrameRateByQuality[Quality]; } }

    public SettingInfo(float bgmVolume, float seVolume, float voiceVolume, QualitySetting quality)
        : this()
    {
        BgmVolume = bgmVolume;
        SeVolume = seVolume;
        VoiceVolume = voiceVolume;
        Quality = quality;
    }

    public enum QualitySetting
    {
        Low,
        High,
    }

    private static readonly Dictionary<QualitySetting, int> CustomFrameRateByQuality = new Dictionary<QualitySetting, int>
    {
        { QualitySetting.Low, 30 },
        { QualitySetting.High, 60 },
    };
}

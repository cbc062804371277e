/*
 * Singleton front end over the static SoundManager for BGM, sound effects and character voices.
 * BGM clips come from the injected bgmLoader, are registered by prepareBGM as named sound
 * connections, and their names are kept in bgmNames so that UnloadAllBGM and DestoryInstance can
 * remove them. Voice clips come from voiceLoader and are saved as SFX under a group name for each
 * character. PlayBGM and PlayVoice load on demand and play from the completion callback. The
 * loaders must be assigned before anything unprepared is played: without one, LoadBGM returns
 * silently and LoadVoice reports through failCallback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オーディオプレイヤー.
/// </summary>
public class AudioPlayer
{
    /// <summary>
    /// Value stored in currentBgmId when nothing is playing; StopAll and StopBGM reset to it, and
    /// CurrentBGM then reports it.
    /// </summary>
    public const ulong BGM_ID_NONE = 0UL;

    /// <summary>
    /// Assigned only once PlayBGM finds the track prepared, so while an asynchronous load is
    /// pending it still holds the previous id.
    /// </summary>
    private ulong currentBgmId;

    /// <summary>
    /// Injected loader taking a character id, a success callback that receives that character's
    /// clips, and a failure callback taking two strings, which LoadVoice passes straight through.
    /// </summary>
    public System.Action<ulong, System.Action<AudioClip[]>, System.Action<string, string>> voiceLoader;

    /// <summary>
    /// Injected loader that calls back with one clip for a BGM id; while it is null, LoadBGM does
    /// nothing and PlayBGM of an unprepared id plays nothing.
    /// </summary>
    public System.Action<ulong, System.Action<AudioClip>> bgmLoader;

    /// <summary>
    /// Each name registered by prepareBGM, held once thanks to its duplicate check, so UnloadAllBGM
    /// removes exactly these connections.
    /// </summary>
    private List<string> bgmNames = new List<string>();

    /// <summary>
    /// シングルトンインスタンス
    /// </summary>
    private static AudioPlayer singleton = null;

    protected AudioPlayer()
    {
        //Fetch an instance of the SoundManager to prepare for initialization.
        var manager = SoundManager.Instance;
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same instance afterwards, until
    /// DestoryInstance clears it.
    /// </summary>
    public static AudioPlayer GetInstance()
    {
        if (singleton != null)
            return singleton;

        singleton = new AudioPlayer();
        return singleton;
    }

    /// <summary>
    /// 音を止めて、プレイヤーを削除する。
    /// </summary>
    public static void DestoryInstance()
    {
        if (singleton == null)
            return;

        // Playback is stopped and SFX deleted before the BGM connections are removed and the
        // reference dropped, so the next GetInstance starts with an empty bgmNames.
        SoundManager.Stop();
        SoundManager.DeleteSFX();
        singleton.UnloadAllBGM();
        singleton = null;
    }

    /// <summary>
    /// BGMの音量
    /// </summary>
    public float VolumeBGM
    {
        get
        {
            return volumeBGM;
        }

        set
        {
            this.volumeBGM = value;
            // The getter returns only the cached field and never reads the level back from
            // SoundManager.
            SoundManager.SetVolumeMusic(value);
        }
    }
    private float volumeBGM = 1.0f;

    /// <summary>
    /// SEの音量
    /// </summary>
    public float VolumeSE
    {
        get
        {
            return volumeSE;
        }

        set
        {
            this.volumeSE = value;
            SoundManager.SetVolumeSFX(value);
        }
    }
    private float volumeSE = 1.0f;

    /// <summary>
    /// ボイスの音量
    /// </summary>
    public float VolumeVoice
    {
        get
        {
            return volumeVoice;
        }

        set
        {
            // Only stored here; it takes effect when PlayVoice passes VolumeVoice to Play.
            this.volumeVoice = value;
        }
    }
    private float volumeVoice = 1.0f;

    /// <summary>
    /// 再生中のものを全部停止します。
    /// </summary>
    public void StopAll()
    {
        currentBgmId = BGM_ID_NONE;
        SoundManager.Stop();
    }

    /// <summary>
    /// 引数で受け取るのは、music.xmlに書いているBGMのタイプです。
    /// </summary>
    /// <param name="type">再生したいBGMのID</param>
    public void PlayBGM(BgmType type)
    {
        PlayBGM((ulong)type);
    }

    /// <summary>
    /// 引数で受け取るのはmusic.xmlのid値です
    /// </summary>
    /// <param name="bgmId">再生したいBGMのID</param>
    public void PlayBGM(ulong bgmId)
    {
        // An unprepared id is loaded and this method re-entered from the load callback; the second
        // pass finds the connection and plays it. With no bgmLoader, LoadBGM never calls back, so
        // currentBgmId stays unchanged.
        if (!IsAlreadyPreparedBGM(bgmId))
        {
            // まだ読み込まれていない場合は読み込んでロードコールバックで再生する
            LoadBGM(bgmId, () => {
                PlayBGM(bgmId);
            });
            return;
        }

        currentBgmId = bgmId;

        // BGM再生
        SoundManager.PlayConnection(NameHelper.GetBgmName(bgmId), false);
    }

    /// <summary>
    /// 再生中のBGMを停止します。
    /// </summary>
    public void StopBGM()
    {
        currentBgmId = BGM_ID_NONE;
        SoundManager.StopMusic();
    }
    /// <summary>
    /// BGMをセットする。
    /// </summary>
    /// <param name="type">次回流すBGMのType</param>
    /// <param name="audioClip">セットするclip</param>
    public void prepareBGM(BgmType type, AudioClip audioClip)
    {
        prepareBGM(NameHelper.GetBgmName(type), audioClip);
    }

    public void prepareBGM(ulong bgmId, AudioClip audioClip)
    {
        prepareBGM(NameHelper.GetBgmName(bgmId), audioClip);
    }

    /// <summary>
    /// All public overloads arrive here by name; a name that is already registered is skipped, so
    /// the first clip registered under a name wins.
    /// </summary>
    private void prepareBGM(string name, AudioClip audioClip)
    {
        if (IsAlreadyPreparedBGM(name))
        {
            // すでに読み込んでいればスルー
            return;
        }

        var connection = SoundManager.CreateSoundConnection(name, new AudioClip[] { audioClip });
        SoundManager.AddSoundConnection(connection);
        bgmNames.Add(name);
    }

    /// <summary>
    /// BGM を事前ロードしておく
    /// </summary>
    public void LoadBGM(ulong bgmId, System.Action finishCallback = null)
    {
        // Both early returns skip finishCallback, so a caller that needs the callback must check
        // IsAlreadyPreparedBGM itself, as PlayBGM does.
        if (IsAlreadyPreparedBGM(bgmId))
            return;

        if (bgmLoader == null)
            return;

        // Registration happens before finishCallback, which is what lets the re-entered PlayBGM
        // pass its prepared check.
        bgmLoader(bgmId, (clip) =>
        {
            prepareBGM(bgmId, clip);
            if (finishCallback != null)
                finishCallback();
        });
    }

    /// <summary>
    /// ロードしたBGMを全てアンロードする
    /// </summary>
    public void UnloadAllBGM()
    {
        // Removes every tracked connection, then clears the list so later prepareBGM calls start
        // fresh.
        foreach (var name in bgmNames)
        {
            SoundManager.RemoveSoundConnectionForLevel(name);
        }
        bgmNames.Clear();
    }

    /// <summary>
    /// 現在再生しているBGMのid
    /// </summary>
    public ulong CurrentBGM { get { return currentBgmId; } }

    /// <summary>
    /// すでに読み込んであるか
    /// </summary>
    /// <returns>true:読み込んでいる、false:読み込んでいない</returns>
    public bool IsAlreadyPreparedBGM(BgmType type)
    {
        return IsAlreadyPreparedBGM((ulong)type);
    }

    public bool IsAlreadyPreparedBGM(ulong bgmId)
    {
        return IsAlreadyPreparedBGM(NameHelper.GetBgmName(bgmId));
    }

    private bool IsAlreadyPreparedBGM(string name)
    {
        // SoundManager returns -1 for an unknown name; any other value counts as prepared.
        return SoundManager.SoundConnectionsContainsThisLevel(name) != -1;
    }

    /// <summary>
    /// 引数で受け取るのは、music.xmlに書いているSEのタイプです。
    /// </summary>
    /// <param name="type">SEのID</param>
    public void PlaySE(SeType type)
    {
        PlaySE((ulong)type);
    }

    /// <summary>
    /// SEを再生する
    /// </summary>
    /// <param name="seId">SEのmusic.xmlに設定されているID</param>
    public void PlaySE(ulong seId)
    {
        // Passes float.MaxValue as the volume; the overall SE level is set separately by the
        // VolumeSE setter through SoundManager.SetVolumeSFX.
        Play(NameHelper.GetSeName(seId), false, float.MaxValue);
    }

    /// <summary>
    /// SEをセットする。
    /// </summary>
    /// <param name="audioClips">セットするclip</param>
    public void prepareSE(AudioClip[] audioClips)
    {
        // SE clips are saved with no group name, unlike the voice clips saved in LoadVoice.
        SoundManager.SaveSFX(audioClips);
    }

    /// <summary>
    /// ボイスを事前ロードしておく
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    /// <param name="finishCallback">読み込みが完了した時に呼ぶメソッド</param>
    public void LoadVoice(
        ulong characterId
        ,System.Action finishCallback = null
        ,System.Action<string,string> failCallback = null
    )
    {
        // Unlike LoadBGM, an already loaded character still gets finishCallback, which PlayVoice
        // relies on to play the voice.
        if (IsAlreadyLoadedVoice(characterId))
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
            return;
        }

        // A missing loader is reported through failCallback as a context string ("characterId: "
        // plus the id) and a message.
        if (voiceLoader == null)
        {
            if (failCallback != null)
            {
                failCallback("characterId: " + characterId, "loader is not set. Can not load voice.");
            }
            return;
        }

        voiceLoader(characterId, (audioClips) =>
        {
            foreach (var clip in audioClips)
            {
                // Every clip goes under the character's group name, the key that
                // IsAlreadyLoadedVoice and UnloadVoice look up.
                SoundManager.SaveSFX(clip, NameHelper.GetVoiceBundleName(characterId));
            }
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
        ,failCallback);
    }

    public bool IsAlreadyLoadedVoice(ulong characterId)
    {
        return SoundManager.IsAlreadyLoadedGroup(NameHelper.GetVoiceBundleName(characterId));
    }

    /// <summary>
    /// 事前ロードしたボイスを全てアンロードする
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    public void UnloadVoice(ulong characterId)
    {
        string voiceName = NameHelper.GetVoiceBundleName(characterId);
        if (!SoundManager.IsAlreadyLoadedGroup(voiceName))
        {
            return;
        }
        // Fetches the group's clips and deletes them one at a time.
        var clips = SoundManager.LoadAllFromGroup(voiceName);
        foreach (var clip in clips)
        {
            SoundManager.DeleteSFX(new AudioClip[] { clip });
        }
    }

    /// <summary>
    /// ボイスを再生する
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    /// <param name="type">ボイスタイプ</param>
    public void PlayVoice(ulong characterId, VoiceType type)
    {
        PlayVoice(characterId, (ulong)type);
    }

    /// <summary>
    /// ボイスを再生する
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    /// <param name="voiceId">ボイスID</param>
    public void PlayVoice(ulong characterId, ulong voiceId)
    {
        // No failCallback is passed here, so if the loader is missing or fails, the voice is
        // simply not played.
        if (!IsAlreadyLoadedVoice(characterId))
        {
            // 読み込まれていない場合は、ロードしてコールバックでボイスを再生する
            LoadVoice(characterId, () =>
            {
                Play(NameHelper.GetVoiceName(characterId, voiceId), false, VolumeVoice);
            });
            return;
        }

        Play(NameHelper.GetVoiceName(characterId, voiceId), false, VolumeVoice);
    }

    /// <summary>
    /// Both SE and voice playback go through here, always passing 0F as the third
    /// SoundManager.PlaySFX argument.
    /// </summary>
    private void Play(string clipName, bool looping = false, float volume = float.MaxValue)
    {
        SoundManager.PlaySFX(clipName, looping, 0F, volume);
    }
}

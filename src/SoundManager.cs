/*
 * Plays sound effects and music through two AudioSources. It picks a clip by casting the enum
 * value to an index, so SeClips and BgmClips must follow their enums' order.
 */
using UnityEngine;

/// <summary>
/// 効果音とBGMの再生(クリップはシーンが番号順に設定する)
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public AudioSource SeSource;
    public AudioSource BgmSource;
    public AudioClip[] SeClips;     // EN_SE_SYSTEM 順
    public AudioClip[] BgmClips;    // EN_BGM_KIND 順

    /// <summary>
    /// 効果音
    /// </summary>
    public void PlaySE(EN_SE_SYSTEM se_kind, bool loop)
    {
        // A looping effect replaces the source's clip and keeps playing; PlayOneShot adds a
        // one-off sound without changing the clip.
        if (loop)
        {
            SeSource.clip = SeClips[(int)se_kind];
            SeSource.loop = true;
            SeSource.Play();
        }
        else
        {
            SeSource.PlayOneShot(SeClips[(int)se_kind]);
        }
    }


    /// <summary>
    /// BGM
    /// </summary>
    public void PlayBGM(EN_BGM_KIND bgm_kind)
    {
        BgmSource.clip = BgmClips[(int)bgm_kind];
        BgmSource.loop = true;
        BgmSource.Play();
    }
}

/*
 * Plays SoundData clips on request from the static PlaySoundData action, which Awake links to
 * PlaySound, and keeps both sources at SoundManager.SoundVolume through OnSoundVolChange.
 */
using System;
using UnityEngine;

/*Базовый класс для проигрывания звуков*/
public class UISound : MonoBehaviour
{
    public static Action<SoundData> PlaySoundData;

    [SerializeField]
    private AudioSource source;
    [SerializeField]
    [Tooltip("Аудио соурс, который не перерывается при старте другого семпла")]
    private AudioSource bgSource;

    private void Awake()
    {
        PlaySoundData += PlaySound;
        SoundManager.OnSoundVolChange += ChangeVol;
    }

    private void ChangeVol()
    {
        source.volume = SoundManager.SoundVolume;
        bgSource.volume = SoundManager.SoundVolume;
    }

    private void PlaySound(SoundData soundData) {
        // Only the main source is stopped, so a clip on bgSource keeps playing under new sounds.
        source.Stop();
        (soundData.isBgSound ? bgSource : source).PlayOneShot(soundData.clip, soundData.vol);
    }

    public static Singleton<UISound> Instance = new Singleton<UISound>();
}

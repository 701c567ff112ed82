/*
 * Plays main menu music and UI click sounds, and holds the shared music and sound volumes. The
 * static volume setters raise OnSoundVolChange or OnMusicVolChange, which Awake wires to
 * SetSoundVolume and SetMusicVolume; Start then loads the saved volumes. Once ServerController
 * reports parsed static data, Initialize starts track 0, and Update keeps picking weighted random
 * tracks whenever music stops. PlayBattleMusic saves the position, fades out and stops, and
 * StartPlayback or MatchEnd later restart or resume music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for controlling playback of sound and music
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource MusicSource;
    public AudioSource SoundSource;
    public AudioClip  Click;
    public List<AudioClip> MainMusicTrackList;
    public AudioClip BattleMusic;

    public static Action OnSoundVolChange = null;
    public static Action OnMusicVolChange = null;

    private static float soundVolume = 0f;
    public static float SoundVolume
    {
        get
        {
            return soundVolume;
        }
        // The action is invoked without a null check, so a subscriber must exist before any
        // assignment; Awake adds one.
        set
        {
            soundVolume = value;
            OnSoundVolChange();
        }
    }

    private static float musicVolume = 0f;
    public static float MusicVolume
    {
        get
        {
            return musicVolume;
        }
        set
        {
            musicVolume = value;
            OnMusicVolChange();
        }
    }

    /// <summary>
    /// Index of the playing track in MainMusicTrackList, saved by PlayBattleMusic.
    /// </summary>
    private int CurrentTrack;
    public bool Playable;
    public float DefaultVolume;
    private float Volume;
    public TrackInfo LastPlayedTrack = new TrackInfo();

    private void Awake()
    {
        ServerController.OnStaticParsed += Initialize;
        Instance = this;
        OnSoundVolChange += SetSoundVolume;
        OnMusicVolChange += SetMusicVolume;
    }
    private void Start()
    {
        // Assigning through the properties fires the change actions, so both sources take the
        // saved values, or 0.5 when none is stored.
        SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);

    }
    public void Initialize()
    {
        Playable = true;
        // Silence mutes right away, then FadeRoutine waits 0.5 s and ramps the volume up over one
        // second.
        Instance.PlayNewMainMenuMusic(0);
        Silence(0.5f);
    }

    private void Update()
    {
        // PlayBattleMusic and StopPlayback clear Playable, which stops this from restarting music
        // during battle.
        if (Playable && !MusicSource.isPlaying)
        {
            PlayNewMainMenuMusic();
        }
    }

    /// <summary>
    /// Set volume for sfx
    /// </summary>
    public void SetSoundVolume()
    {
        SoundSource.volume = SoundVolume;
        Debug.Log("Sound");

    }
    /// <summary>
    /// Set volume for music
    /// </summary>
    public void SetMusicVolume()
    {
        MusicSource.volume = MusicVolume;
        Debug.Log("Music");

    }
    /// <summary>
    /// Play new main menu music
    /// </summary>
    public void PlayNewMainMenuMusic()
    {
        // Cancels pending InvokeFade and StopPlayback calls so a fade from PlayBattleMusic does
        // not keep lowering the new track.
        CancelInvoke();
        int RandTrack = GetTrackNumber();
        while (LastPlayedTrack != null && LastPlayedTrack.ID == RandTrack && MainMusicTrackList.Count > 1)
        {
            RandTrack = GetTrackNumber();
        }

        RandTrack = GetTrackNumber();
        AudioClip track = GetTrackByNumber(RandTrack);

        MusicSource.clip = track;
        MusicSource.Play();
        LastPlayedTrack.ID = RandTrack;
        LastPlayedTrack.Track = track;
        LastPlayedTrack.PlaybackTime = 0f;
        CurrentTrack = RandTrack;

    }
    /// <summary>
    /// Play new main menu music by track number
    /// </summary>
    public void PlayNewMainMenuMusic(int TrackNumber)
    {
        CancelInvoke();
        int RandTrack = TrackNumber;
        while (LastPlayedTrack != null && LastPlayedTrack.ID == RandTrack && MainMusicTrackList.Count > 1)
        {
            RandTrack = GetTrackNumber();
        }
        // The clip played is the one at TrackNumber.
        RandTrack = TrackNumber;

        AudioClip track = GetTrackByNumber(RandTrack);

        MusicSource.clip = track;
        MusicSource.Play();
        LastPlayedTrack.ID = RandTrack;
        LastPlayedTrack.Track = track;
        LastPlayedTrack.PlaybackTime = 0f;
        CurrentTrack = RandTrack;

    }
    /// <summary>
    /// Get random track ID
    /// </summary>
    private int GetTrackNumber()
    {
        int RandTrack = 0;
        // Range(0, 100) on ints gives 0 to 99, so index 0 is chosen 50% of the time, 1 and 2 20%
        // each, and 3 10%; a roll of 75 gives 3 and returns 2. MainMusicTrackList therefore needs
        // at least four clips.
        int Rand = UnityEngine.Random.Range(0, 100);
        if (Rand < 50)
            RandTrack = 1;
        else if (Rand < 70)
            RandTrack = 2;
        else if(Rand < 90)
            RandTrack = 3;
        else
            RandTrack = 4;

        return RandTrack - 1;
    }

    /// <summary>
    /// Get track from list by ID
    /// </summary>
    private AudioClip GetTrackByNumber(int Number)
    {
        return MainMusicTrackList[Number];
    }

    /// <summary>
    /// Play battle music
    /// </summary>
    public void PlayBattleMusic()
    {
        Playable = false;
        SetLastUsedTrackData(MusicSource, MusicSource.clip, CurrentTrack);
        InvokeFade();
        // At 0.035 per 0.1 s, a full volume of 1 reaches zero after 29 steps, about 2.8 s, just
        // before the stop at 3 s; a volume of 0.5 takes 15 steps, about 1.4 s.
        Invoke("StopPlayback", 3f);
    }
    /// <summary>
    /// Start fade-out
    /// </summary>
    public void InvokeFade()
    {
        // Reschedules itself every 0.1 s while the volume stays above zero; CancelInvoke in the
        // play methods ends the chain.
        if(MusicSource.volume > 0f)
        {
            MusicSource.volume -= 0.035f;
            Invoke("InvokeFade", 0.1f);
        }
    }
    /// <summary>
    /// Save playback time for music
    /// </summary>
    public void SetLastUsedTrackData(AudioSource source, AudioClip clip, int ID)
    {
        // Stores the clip and its current position in seconds so StartPlayback(true) can resume it
        // through ContinuePlayback.
        LastPlayedTrack = new TrackInfo();
        LastPlayedTrack.Track = clip;
        LastPlayedTrack.PlaybackTime = source.time;
    }
    /// <summary>
    /// Stop music
    /// </summary>
    private void StopPlayback()
    {
        MusicSource.Stop();
        Playable = false;
    }
    /// <summary>
    /// Mute music
    /// </summary>
    public void Silence()
    {
        MusicSource.volume = 0f;
    }
    /// <summary>
    /// Mute music and fade it back in after a delay
    /// </summary>
    public void Silence(float Seconds)
    {
        MusicSource.volume = 0;

        // The fade waits Seconds, then ramps to the current musicVolume over one second.
        StartCoroutine(FadeRoutine(true, Seconds, 1f, DefaultVolume));
    }
    /// <summary>
    /// Fade coroutine
    /// </summary>
    IEnumerator FadeRoutine(bool FadeIn, float Delay, float FadeDuration, float Volume)
    {
        yield return new WaitForSeconds(Delay);
        float Timer = 0f;

        if (FadeIn)
        {
            while (Timer < FadeDuration)
            {
                Timer += Time.deltaTime;
                // Volume grows linearly to musicVolume: with a one second fade and musicVolume
                // 0.5, a Timer of 0.4 gives 0.2.
                float NormilizedVal = (Timer / FadeDuration) * musicVolume;
                MusicSource.volume = NormilizedVal;
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Fade out runs the same ramp backwards, from musicVolume toward zero.
            Timer = FadeDuration;
            while (Timer > 0f)
            {
                Timer -= Time.deltaTime;
                float NormilizedVal = (Timer / FadeDuration) * musicVolume;
                MusicSource.volume = NormilizedVal;
                yield return new WaitForEndOfFrame();
            }
        }

    }
    /// <summary>
    /// Tweening
    /// </summary>
    private void FadeIn()
    {
        FloatTweenProperty floatTween = new FloatTweenProperty("Float", musicVolume);
        var config = new GoTweenConfig();
        config.addTweenProperty(floatTween);

        var tween = new GoTween(MusicSource.volume, 1f, config);
    }

    /// <summary>
    /// Play click sound
    /// </summary>
    public void PlayClickSound()
    {
        // A click is skipped while the source is still playing, so rapid taps do not overlap.
        if (!SoundSource.isPlaying)
        {
            SoundSource.PlayOneShot(Click);
        }

    }

    public void StartPlayback(bool Continue)
    {
		
        Debug.Log("LastPlayedTrack.PlaybackTime: " + LastPlayedTrack.PlaybackTime);
        if (Continue && LastPlayedTrack != null)
        {
            ContinuePlayback(LastPlayedTrack.Track, LastPlayedTrack.PlaybackTime);
        }
        else
        {
            PlayNewMainMenuMusic();
        }

    }
    /// <summary>
    /// Continue music playback from last saved playback time position
    /// </summary>
    public void ContinuePlayback(AudioClip clip, float Time)
    {
        MusicSource.Stop();
        MusicSource.clip = clip;
        // The position is set before Play so playback starts from the saved offset.
        MusicSource.time = Time;
        MusicSource.Play();
    }


    public void MatchEnd(int Result)
    {
        float delay = 0f;
        // Result 1 delays the one second fade-in by 5 s; any other result starts it at once.
        if (Result == 1)
        {
            delay = 5f;
        }
        StartPlayback(false);

        Silence(delay);
    }
    /// <summary>
    /// Set by each Awake with no check, so the last SoundManager to wake is the one used.
    /// </summary>
    public static SoundManager Instance = null;
}
/// <summary>
/// Class for storing playback position of music track
/// </summary>
public class TrackInfo
{
    public int ID;
    public AudioClip Track;
    /// <summary>
    /// Position in seconds at which ContinuePlayback resumes the clip.
    /// </summary>
    public float PlaybackTime;
}

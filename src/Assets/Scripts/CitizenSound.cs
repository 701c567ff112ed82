/*
 * Plays an AudioSource every minRandom–maxRandom seconds and fades its volume. The volume moves
 * toward SoundManager.SoundVolume while the renderer is visible and toward zero while it is
 * hidden. Volume-change events are subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CitizenSound : MonoBehaviour
{
    [Tooltip("Если установлен loop, оставить по умолчанию")]
    [SerializeField]
	private float minRandom;
    [Tooltip("Если установлен loop, оставить по умолчанию")]
    [SerializeField]
    private float maxRandom;

    private float curTime;

    private float targetVol;
    private float maxVol;
    protected AudioSource audioSource;

	protected void Awake()
	{
        audioSource = GetComponent<AudioSource>();
        // Starts silent, so the first visibility fades the sound in.
        audioSource.volume = 0;
        SoundManager.OnSoundVolChange += OnSoundChange;
        UpdateNextPlayTime();
	}
	
    void OnEnable()
    {
        audioSource.enabled = true;
    }
    void OnDisable()
    {
        audioSource.enabled = false;
    }

    void OnDestroy()
    {
        SoundManager.OnSoundVolChange -= OnSoundChange;
    }

    void OnBecameVisible()
    {
        targetVol = SoundManager.SoundVolume;
    }

    void OnBecameInvisible()
    {
        targetVol = 0;
    }

    /// <summary>
    /// Follows a global volume change only while visible; hidden objects stay at zero.
    /// </summary>
    private void OnSoundChange()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            targetVol = SoundManager.SoundVolume;
        }
    }

    private void UpdateNextPlayTime()
    {
        curTime = Random.Range(minRandom, maxRandom);
    }

    protected void InterpolateVol()
    {
        if (audioSource.volume != targetVol)
        {
            // Each frame covers a share of the remaining gap, so the volume approaches the target
            // gradually.
            audioSource.volume = Mathf.Lerp(audioSource.volume, targetVol, Time.deltaTime * 2);
        }
    }

    protected void Update()
    {
        InterpolateVol();
            // A maxRandom of 0 turns off timed playback, but fading still runs above.
            if (!this.gameObject.activeInHierarchy || maxRandom == 0)
            {
                return;
            }

            if (curTime <= 0)
            {
                UpdateNextPlayTime();
                audioSource.Play(); 
            }
            curTime -= Time.deltaTime;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle sound effects: the reinforcement horn and the units' shots and blows, at most one sound per
/// unit type and effect within MinInterval seconds so that a big fight does not stack sounds.
/// </summary>
public class BattleSoundManager : MonoBehaviour
{
    public static BattleSoundManager Instance;

    public AudioSource Source;
    public AudioClip ReinforcementClip;
    public AudioClip ShootClip;
    public AudioClip KickClip;
    public float MinInterval = 0.15f;

    private readonly Dictionary<string, float> lastPlayed = new Dictionary<string, float>();

    void Awake()
    {
        Instance = this;
    }

    public void PlayReinforcementSound()
    {
        Source.PlayOneShot(ReinforcementClip, SoundManager.SoundVolume);
    }

    /// <summary>effect: "Shoot" or "Kick".</summary>
    public void UnitSoundEffectRequest(string effect, Vector3 position, int unitID)
    {
        string key = effect + unitID;
        float last;
        if (lastPlayed.TryGetValue(key, out last) && Time.time - last < MinInterval)
        {
            return;
        }
        lastPlayed[key] = Time.time;
        Source.PlayOneShot(effect == "Shoot" ? ShootClip : KickClip, SoundManager.SoundVolume);
    }
}

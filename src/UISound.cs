/*
 * Describes a UI sound: a clip, a background flag and a 0–1 volume.
 */
using UnityEngine;

[System.Serializable]
public class SoundData
{
    public AudioClip clip;
    public bool isBgSound;
    [Range(0, 1)]
    public float vol = 1;
}

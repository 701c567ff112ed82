/*
 * Maps StorageSound keys to sound clips set in the inspector and plays them through UISound. Code
 * elsewhere raises the static PlaySoundAction, which Awake links to PlaySound; PlaySound looks up
 * the key's SoundData and passes it to UISound.PlaySoundData.
 */
using System;
using UnityEngine;

public class SoundStorageMain : MonoBehaviour
{
    [Serializable]
    public class SoundStorageData
    {
        public StorageSound soundName;
        public SoundData sound;
    }

    /// <summary>
    /// Unity serializes enum fields as their integer values, so the entries in sounds stay tied to
    /// these numbers.
    /// </summary>
    public enum StorageSound 
    {
        // нумерация строго обязательна
        WindowOpen = 0,
        WindowClose = 1,
        BuildingStart = 2,
        BuildingFinish = 3,
        BuildingFinishMusic = 4,
        ShowChat = 5,
        HideChat = 6,
        CommandActivate = 7,
        CommandDeactivate = 8,
        CommandUpgrade = 9,
        Coin = 10,
        Prod = 11,
        Gems = 12,
        ArmyPoints = 13,
        ResParticles = 14,
        CONTENT_WINDOW_OPEN = 15,
        CONTENT_WINDOW_CLOSE = 16,
    }

    [SerializeField]
    private SoundStorageData[] sounds;

    public static Action<StorageSound> PlaySoundAction;

    private void Awake()
    {
        PlaySoundAction += PlaySound;
    }

    private void PlaySound(StorageSound sound) {
        UISound.PlaySoundData.Invoke(GetSoundData(sound));
    }

    private SoundData GetSoundData(StorageSound sound)
    {
        // Linear search: the first entry with a matching key wins, and null is returned when none
        // matches.
        for (int i = 0; i< sounds.Length; i++) {
            if (sounds[i].soundName == sound) {
                return sounds[i].sound;
            }
        }
        return null;
    }

    #region Convert functions

    /// <summary>
    /// Converts a reward type to its sound; any type not listed falls back to WindowOpen.
    /// </summary>
    public static StorageSound ResTypeToStorageType(AdditionalTutor.RewardType rewType) {
        switch (rewType)
        {
            case AdditionalTutor.RewardType.GOLD:
                return StorageSound.Coin;


            case AdditionalTutor.RewardType.CRYSTALS:
                return StorageSound.Gems;


            case AdditionalTutor.RewardType.DONATE:
                return StorageSound.Prod;


            case AdditionalTutor.RewardType.UNITS:
                return StorageSound.ArmyPoints;

            default:
                return StorageSound.WindowOpen;
        }
    }

    #endregion
}

/*
 * A ScriptableObject asset that only stores an array of strings.
 */
using UnityEngine;

public class LoadLocalizationObject : ScriptableObject
{
    public string[] localization;
}

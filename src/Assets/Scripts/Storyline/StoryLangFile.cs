/*
 * Unity asset holding the list of localized storyline entries, one per step.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoryLangFile : ScriptableObject
{
    public List<StorylineLang> localization = new List<StorylineLang>();
}

/*
 * Picks one character from the list by its projection and keeps only that one active. When the
 * Inspector leaves the list empty, it is filled from the children, inactive ones included.
 */
using UnityEngine;

// The projections (1..5) of an independently animated unit; one of them is shown at a time.
public class AnimCollection : MonoBehaviour
{
    public AnimCharacter[] AnimationList;

    void Awake()
    {
        if (AnimationList == null || AnimationList.Length == 0)
        {
            AnimationList = GetComponentsInChildren<AnimCharacter>(true);
        }
    }

    public AnimCharacter getProjection(int projection)
    {
        foreach (AnimCharacter character in AnimationList)
        {
            if (character.Projection == projection)
            {
                return character;
            }
        }
        // With no exact match, the projection is used as a position clamped to the list. For
        // example, projection 7 in a five-entry list gives the last entry, and 0 gives the first.
        int index = Mathf.Clamp(projection - 1, 0, AnimationList.Length - 1);
        return AnimationList[index];
    }

    public void SetActive(int projection)
    {
        AnimCharacter active = getProjection(projection);
        foreach (AnimCharacter character in AnimationList)
        {
            // Only the character that getProjection returned stays active; every other one in the
            // list is deactivated.
            character.gameObject.SetActive(character == active);
        }
    }
}

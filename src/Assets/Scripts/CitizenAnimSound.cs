/*
 * Plays the inherited audio source when an animation named animName starts on any assigned Spine
 * skeleton, and also when it completes if playOnComplete is set. Subscriptions are made only after
 * a three-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CitizenAnimSound : CitizenSound 
{
    [SerializeField]
    private SkeletonAnimation[] projections;
    [SerializeField]
    private string animName;
    [SerializeField]
    private bool playOnComplete;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(3);
        for (int i = 0; i < projections.Length; i++)
        {
            projections[i].state.Start += AnimSoundCB;
            projections[i].state.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount)
            {
                if (playOnComplete)
                {
                    AnimSoundCB(state, trackIndex);
                }
            };
        }
    }

    private void AnimSoundCB(Spine.AnimationState state, int trackIndex)
    {
        // Reads track 0, whichever track raised the event.
        var name = state.GetCurrent(0).animation.Name;
        if (name.Equals(animName))
        {
            audioSource.Play();
        }
    }
}

// Replacement for the Spine runtime: AnimationState with the Spine 2.x events. There is no skeleton data here,
// so every animation lasts one second of (time-scaled) game time.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        // Ends the track's current animation and starts the new one.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here and gets a one-second animation, whereas the Spine runtime
            // looks the name up in the skeleton data and throws an ArgumentException when no
            // animation has that name.
            TrackEntry entry = new TrackEntry(new Animation(animationName), loop);
            EndCurrent(trackIndex);
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
            if (Start != null)
            {
                Start(this, trackIndex);
            }
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            EndCurrent(trackIndex);
            if (trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        // A looping animation completes at each loop; a non-looping one completes and ends once, and stays current.
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null || entry.ended)
                {
                    continue;
                }
                float duration = entry.animation.Duration;
                int loopsBefore = (int)(entry.time / duration);
                entry.time += delta;
                int loops = (int)(entry.time / duration);
                if (entry.loop)
                {
                    if (loops > loopsBefore && Complete != null)
                    {
                        Complete(this, i, loops);
                    }
                }
                else if (loops > 0)
                {
                    if (Complete != null)
                    {
                        Complete(this, i, 1);
                    }
                    if (!entry.ended)
                    {
                        entry.ended = true;
                        if (End != null)
                        {
                            End(this, i);
                        }
                    }
                }
            }
        }

        private void EndCurrent(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null && !current.ended)
            {
                current.ended = true;
                if (End != null)
                {
                    End(this, trackIndex);
                }
            }
        }
    }
}

// Replacement for the Spine runtime: the animation playing on one track.
namespace Spine
{
    public class TrackEntry
    {
        public Animation animation;
        internal readonly bool loop;
        internal float time;
        internal bool ended;

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
        }

        public Animation Animation
        {
            get { return animation; }
        }
    }
}

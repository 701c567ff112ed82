// Replacement for the Spine runtime: an animation, known by name only.
namespace Spine
{
    public class Animation
    {
        private readonly string name;

        public Animation(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        // No skeleton data to read the length from: one second.
        public float Duration
        {
            get { return 1f; }
        }
    }
}

// Replacement for the Spine-Unity runtime: SkeletonGraphic, the UI skeleton, holding its starting animation and
// advancing its AnimationState in the frame loop.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;

        [NonSerialized]
        private Spine.AnimationState state;

        public Spine.AnimationState AnimationState
        {
            get { return state; }
        }

        // Drops the state: nothing plays until the next Initialize.
        public void Clear()
        {
            state = null;
        }

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite)
            {
                return;
            }
            state = new Spine.AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        private void Awake()
        {
            Initialize(false);
        }

        private void Update()
        {
            if (state != null)
            {
                state.Update(Time.deltaTime);
            }
        }
    }
}

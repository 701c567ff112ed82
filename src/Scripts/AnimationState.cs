// Unit animation state asked of AnimCharacter.SetAnimState (global: it shadows UnityEngine.AnimationState).
public enum AnimationState
{
    Idle,
    Walk,
    Shoot,
    Death,
    Reload
}

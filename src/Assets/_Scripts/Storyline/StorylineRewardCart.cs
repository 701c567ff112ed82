/*
 * Animates one reward card. SetInfo fills its icon and texts, and StartAnim shows the card with
 * the win or loss animator state and sound. StartMove tweens the card into its slot, after which
 * EndAnim fades the texts in and asks the parent StorylineReward for the next card. The card moves
 * its holder RectTransform, and ResetActive puts that holder back for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorylineRewardCard : MonoBehaviour
{
    public Image ResIco;
    public Text ResName;
    public Text Count;

    public CanvasGroup shine;
    public CanvasGroup Texts;

    private StorylineReward sr;
    private RectTransform parent;

    private const float TWEEN_DURATION = 0.15f;

    private Animator anim;
    private int animBoolHash;
    private int targetXPos;
    
    private void InitFields()
    {
        // The card sits under a holder RectTransform, and StorylineReward is looked up on the
        // holder's parent; SetInfo runs this lazily, so SetInfo must come before StartAnim.
        parent = transform.parent as RectTransform;
        sr = parent.transform.parent.GetComponent(typeof(StorylineReward)) as StorylineReward;
        anim = GetComponent<Animator>();
        animBoolHash = Animator.StringToHash("isWin");
    }

    public void SetInfo(Sprite ResIco, string ResName, string Count)
    {
        if (!parent)
        {
            InitFields();
        }
        this.ResIco.sprite = ResIco;
        this.ResName.text = TextController.Instance.getText(ResName, this.ResName);
        this.Count.text = Count;
    }

    public void StartAnim(int targetX, bool isPos)
    {
        parent.gameObject.SetActive(true);
        anim.SetBool(animBoolHash, isPos);
        shine.alpha = 1f;
        Texts.alpha = 0;
        targetXPos = targetX;
        UISound.PlaySoundData(StorylineController.WinLoose(isPos));
    }

    public void ResetActive()
    {
        if (parent != null && parent.gameObject.activeSelf)
        {
            shine.alpha = 1f;

            parent.anchoredPosition = MainController.ZeroVector;
            parent.localScale = MainController.OneVector;
            parent.gameObject.SetActive(false);
        }
    }

    public void StartMove()
    {
        Go.to(shine, 0.3f, new GoTweenConfig().floatProp("alpha", 0f));

        // The move to (targetXPos, 0) takes 0.15 s, shorter than the 0.3 s shine fade, and its
        // completion drives the card chain.
        Go.to(parent, TWEEN_DURATION, new GoTweenConfig()
            .vector2Prop("anchoredPosition", new Vector2(targetXPos, 0))
            .onComplete(tween => EndAnim())
            .scale(0.3f));
    }

    private void EndAnim()
    {
        Go.to(Texts, 0.3f, new GoTweenConfig().floatProp("alpha", 1f));
        UISound.PlaySoundData(StorylineController.MoveEnd);
        sr.NextResAnim();
    }
}

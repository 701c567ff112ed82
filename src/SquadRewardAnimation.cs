/*
 * Moves its own object in screen space from a world point, converted once with the main camera,
 * toward the target over Duration seconds. At the end it hides itself and, when the reward is
 * positive, hands it to BattleController.
 */
using UnityEngine;

// Reward star flying from a squad banner to the army points counter; the reward is added when it arrives.
public class SquadRewardAnimation : MonoBehaviour
{
    public bool isActive;
    public float Duration = 0.8f;

    private int Reward;
    private Vector3 StartPos;
    private RectTransform Target;
    private float Timer;

    public void Play(int reward, Vector3 worldPos, RectTransform target)
    {
        Reward = reward;
        Target = target;
        StartPos = Camera.main.WorldToScreenPoint(worldPos);
        StartPos.z = 0f;
        Timer = 0f;
        isActive = true;
        transform.position = StartPos;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isActive)
        {
            return;
        }

        Timer += Time.deltaTime;
        float percent = Mathf.Clamp01(Timer / Duration);
        // Target.position is read every frame, so a moving counter is still reached.
        transform.position = Vector3.Lerp(StartPos, Target.position, percent);

        // With Duration 0.8, the star is halfway at Timer 0.4. From 0.8 on, percent is 1 and the
        // reward is paid once, because isActive goes false.
        if (percent >= 1f)
        {
            isActive = false;
            gameObject.SetActive(false);
            if (Reward > 0)
            {
                BattleController.Instance.ApplyRewardPoints(Reward);
            }
        }
    }
}

/*
 * Packs visible buttons into fixed slots so that hidden ones leave no gap. For each group, Awake
 * records each button's starting anchored position as a slot. UpdatePos then places the active
 * buttons, in array order, into the first slots and leaves inactive ones where they are. For
 * example, with A, B and C where B is hidden, A takes slot 0 and C takes slot 1, B's old place.
 * Call UpdatePos again after changing visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsActiveAlign : MonoBehaviour
{
    [Serializable]
    private struct Buttons
    {
#pragma warning disable 0649 //任せるため、割り当て警告を隠す
        [SerializeField]
        [Tooltip("Кнопки от самой первой до последней, выравнивает по первой")]
        private GameObject[] buttons;
#pragma warning restore 0649
        private Vector2[] positions;

        public void Init()
        {
            positions = new Vector2[buttons.Length];

            for (int i = 0; i < buttons.Length; i++)
            {
                positions[i] = (buttons[i].transform as RectTransform).anchoredPosition;
            }
        }

        public void UpdatePos()
        {
            for (int i = 0, i2 = 0; i < buttons.Length; i++)
            {
                if (buttons[i].activeSelf)
                {
                    (buttons[i].transform as RectTransform).anchoredPosition = positions[i2];
                    i2++;
                }
            }
        }
    }
#pragma warning disable 0649 //任せるため、割り当て警告を隠す
    [SerializeField]
    private Buttons[] buttonsArray;
#pragma warning restore 0649
    void Awake()
    {
        for (int i = 0; i < buttonsArray.Length; i++)
        {
            // Calling through the array index runs Init on the stored struct itself; a copy, such
            // as a foreach variable, would lose the recorded positions.
            buttonsArray[i].Init();
        }

        // Init must run for every group before the first UpdatePos, which reads the recorded
        // positions.
        UpdatePos();
    }

    public void UpdatePos()
    {
        for (int i = 0; i < buttonsArray.Length; i++)
        {
            buttonsArray[i].UpdatePos();
        }
    }
}

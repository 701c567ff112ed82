/*
 * Gives other scripts a static handle to the shared ChatAdditionalPanel. The most recent Awake
 * sets Instance.
 */
using UnityEngine;

public class ChatAdditionalSystem : MonoBehaviour
{
    public static ChatAdditionalSystem Instance;
    public ChatAdditionalPanel panel;

    private void Awake()
    {
        Instance = this;
    }
}

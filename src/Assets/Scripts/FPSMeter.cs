/*
 * A component holding a float time field and a UI Text label reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSMeter : MonoBehaviour {

    float deltaTime = 0.0f;
    public Text FPSLabel;


    void Update()
    {
    }

    void FixedUpdate()
    {
    }
}

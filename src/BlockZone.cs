/*
 * Holds a Radius set in the Inspector; Start and Update do nothing.
 */
using UnityEngine;

public class BlockZone : MonoBehaviour
{

    public float Radius;


    private void Start()
    {

    }


    private void Update()
    {

    }


}

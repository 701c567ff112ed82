/*
 * Starts the assigned Animator in its Walk state when the component starts.
 */
using UnityEngine;

public class FastControll : MonoBehaviour
{
    public Animator Anim;
    void Start () {

        Anim.Play("Walk");

    }
    void Update () {
	
	}
}

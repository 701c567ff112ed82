/*
 * MoveTo tweens the effect to a world position over 0.8 seconds; 0.9 seconds after the call the
 * coin hides and particle emission stops, and 4 seconds later the object is destroyed.
 */
using UnityEngine;

public class CollectEffect : MonoBehaviour {

    public GameObject Coin;
    public ParticleSystem Particles;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void MoveTo(Vector3 target) {
        GoTween tween = transform.positionTo (0.8f, target);

        Invoke("RemoveThis", 0.9f);
    }

    public void RemoveThis() {
        Coin.SetActive(false);
        Particles.enableEmission = false;
        Invoke("FinalDestroy", 4f);
    }

    void FinalDestroy() {
        Destroy(gameObject);
    }
}

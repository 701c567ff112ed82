using UnityEngine;

public class PrefabInfo : MonoBehaviour {
    /// <summary>
    /// Public, so Unity serializes it and each prefab can set it.
    /// </summary>
    public string ID;
	// Use this for initialization
	void Start () {
		
	}
}

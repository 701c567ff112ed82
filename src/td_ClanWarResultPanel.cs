using UnityEngine;
using UnityEngine.UI;

public class ClanWarResultPanel : MonoBehaviour {

    public Text OpponentName;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Sets the opponent name label; OpponentName must be assigned.
    /// </summary>
    public void UpdateInfo(string EnemyName)
    {
        OpponentName.text = EnemyName;
    }
}

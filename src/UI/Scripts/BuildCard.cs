/*
 * Shows a building type with its gold and diamond costs as given strings; Awake stores the last
 * awakened card in Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildCard : MonoBehaviour {

    public static BuildCard Instance;

    public Text type;
    public Text gold;
    public Text diamond;

	// Use this for initialization
	void Awake ()
    {
        Instance = this;
	}

    public void Show(string type, string gold, string diamond)
    {
        this.type.text = type;
        this.gold.text = gold;
        this.diamond.text = diamond;
    }
}

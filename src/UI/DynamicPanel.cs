/*
 * SetState with 1 moves the panel to Pos1 and shows it; any other value moves it to Pos2 and hides
 * it. ShowResourceChange spawns a floating number under MainPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicPanel : MonoBehaviour {

	[SerializeField]
	Vector3 Pos1;
	[SerializeField]
	Vector3 Pos2;

		public void SetState(int value)
		{
				GetComponent<RectTransform>().anchoredPosition = value == 1 ? Pos1 : Pos2;
				gameObject.SetActive(value == 1);
		}

    //Show indicator of character resource change
    public void ShowResourceChange(int value)
    {
        Vector3 pos = transform.localPosition;
        Vector3 endPos = pos;

        GameObject animPrefab;

        // Zero counts as a gain: the text starts 5 units above this panel's local position and
        // tweens to 50 above in 0.7 seconds; negative values mirror this downward.
        if (value >= 0)
        {
            animPrefab = MainPanel.Instance.AnimTextPrefabUp;
            pos.y += 5;
            endPos.y += 50;
        }
        else
        {
            animPrefab = MainPanel.Instance.AnimTextPrefabDown;
            pos.y -= 5;
            endPos.y -= 50;
        }
        

        GameObject obj = (GameObject)Instantiate(animPrefab, transform.position, Quaternion.identity);
        obj.transform.SetParent(MainPanel.Instance.transform);

        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;

        obj.GetComponent<Text>().text = "" + value;

        GoTween tween = obj.transform.localPositionTo (0.7f, endPos);
    }
}

using UnityEngine;

// A join type entry of the clan search type list (a TextList member).
public class TypeCard : MonoBehaviour
{
    public JoinType Type;
}

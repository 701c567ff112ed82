/*
 * Scene object data: two identifiers, a type code and a position.
 */
using UnityEngine;

public class EnviromentObject : MonoBehaviour {

    public int UniqueID;
    public int TypeID;

    //0 default - rayOnly Object
    public int ObjectType;

    public Vector3 Pos;
}

/*
 * Serializable holder of a list of mask GameObjects, empty by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Additional
{
    public List<GameObject> MaskList = new List<GameObject>();
}

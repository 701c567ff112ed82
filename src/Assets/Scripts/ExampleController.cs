/*
 * Serializable holder for a list of projection GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;
using Dragon;
using Spine.Unity;

[System.Serializable]
public class UnitExample
{
    public List<GameObject> Projections;
}

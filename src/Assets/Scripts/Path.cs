/*
 * Serializable per-cell record of values; the constructor sets state and HeroID to zero.
 */
using UnityEngine;
using System;
using Dragon;

[Serializable]
public class Cell
{
    public int state;
    public int HeroID;
    public float value;
    public bool isBlock;
    public int SearhID;
    public int Priority;

    public Cell()
    {
        state = 0;
        HeroID = 0;
    }
}

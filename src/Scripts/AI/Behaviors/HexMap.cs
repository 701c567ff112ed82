/*
 * Map data types: DefenceMap holds a grid of HexInfo, and Hex holds coordinates and a cell type.
 */
using UnityEngine;


public class DefenceMap
{
    public HexInfo[,] MapMatrix;
    public void InitializeHexes()
    {     
    }    
}

public class Hex
{
    public int X;
    public int Y;
    public int CellType;
}

/*
 * Keeps a hex grid of walkability cells alongside the scene object for each hex, and finds paths
 * across it. InitializeHexGrid sizes both arrays. ConvertHexToCube then fills one hex at a time,
 * marking hexes whose type is in BlockedHexes as blocked. GetVectorPath clears old search values,
 * and FindPath floods costs outward from the start with CheckThisCell and walks back from the goal
 * with RestorePath. The result becomes world positions of the hex objects. Neighbours come from
 * two offset tables, chosen by whether the column index is even or odd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; GetVectorPath calls FindPath through it.
    /// </summary>
    public static Pathfinder Instance;

    public GameObject CellPrefab;
    /// <summary>
    /// Per-hex search state: blocked flag, cost value and the search it belongs to (SearhID);
    /// CreateGrid replaces the whole array.
    /// </summary>
    public Cell[,] CheckGrid = new Cell[10, 10];

    /// <summary>
    /// Scene object for each hex, filled only by ConvertHexToCube; its positions become the
    /// returned path.
    /// </summary>
    public GameObject[,] SpriteGrid = new GameObject[10, 10];

    /// <summary>
    /// Grid size in map units; CreateGrid divides it by CellSize to get the cell count.
    /// </summary>
    Vector2 MapSize = new Vector2(10,10);
    Vector3 InitPosition = new Vector3(-0,0,-0);

    public float CellSize = 0.25f;


    /// <summary>
    /// Hex types that ConvertHexToCube turns into impassable cells.
    /// </summary>
    List<int> BlockedHexes = new List<int>() {(int) HexType.Crater,

                        (int) HexType.BronzeMine,
                        (int) HexType.SilverMine,
                        (int) HexType.GoldMine,
                        (int) HexType.EnergyMine,

                        (int) HexType.BronzeFactory,
                        (int) HexType.SilverFactory,
                        (int) HexType.GoldFactory,
                        (int) HexType.EnergyFactory,

                        (int) HexType.UnitsFactory,
                        (int) HexType.Base,
                        (int) HexType.Defense_1,

                        (int) HexType.Defense_2,
                        (int) HexType.Defense_3,
                        (int) HexType.Defense_4,
                        (int) HexType.Defense_5};

    /// <summary>
    /// Six neighbour offsets for a cell in an even column; the odd table below is indexed in
    /// parallel. Example: cell (2, 3) has neighbours (3, 2), (3, 3), (2, 4), (1, 3), (1, 2) and (2,
    /// 2).
    /// </summary>
    Vector2[] CheckDirectionsEVEN = new Vector2[] {
                                                        new Vector2(1,-1),
                                                        new Vector2(1,0),
                                                        new Vector2(0,1),
                                                        new Vector2(-1,0),
                                                        new Vector2(-1,-1),
                                                        new Vector2(0,-1)};
    /// <summary>
    /// Neighbour offsets for odd columns; cell (3, 3) has neighbours (4, 3), (4, 4), (3, 4), (2,
    /// 4), (2, 3) and (3, 2).
    /// </summary>
    Vector2[] CheckDirectionsODD = new Vector2[] {
                                                        new Vector2(1,0),
                                                        new Vector2(1,1),
                                                        new Vector2(0,1),
                                                        new Vector2(-1,1),
                                                        new Vector2(-1,0),
                                                        new Vector2(0,-1)};

    
    void Awake(){
        Instance = this;
    }
    void Start ()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {
        
    }

    /// <summary>
    /// Prepares a new search: every unblocked cell gets value 20000, SearhID 0 and state 0, so any
    /// real cost is lower; blocked cells keep what they hold. Each cell is read, changed and stored
    /// back into the grid.
    /// </summary>
    public void ResetCellStates()
    {
        for (int i = 0; i < CheckGrid.GetLength(0); i++)
        {
            for (int j = 0; j < CheckGrid.GetLength(1); j++)
            {
                Cell cell = CheckGrid[i, j];
                if (!cell.isBlock)
                {
                    cell.value = 20000;
                    cell.SearhID = 0;
                    cell.state = 0;
                    CheckGrid[i, j] = cell;
                }
            }
        }
    }
    // setting all cell isBlock to false
    public void ResetBlocks()
    {
        for (int i = 0; i < CheckGrid.GetLength(0); i++)
        {
            for (int j = 0; j < CheckGrid.GetLength(1); j++)
            {
                Cell cell = CheckGrid[i, j];
                cell.isBlock = false;
                CheckGrid[i, j] = cell;
            }
        }
        // Also repaints every hex object white with label "0", so every SpriteGrid slot must hold
        // an object with DebugCell and SpriteRenderer.
        foreach (GameObject cell in SpriteGrid)
        {
            cell.GetComponent<DebugCell>().Label.text = "0";
            cell.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }
    /// <summary>
    /// Same repaint as ResetBlocks, but hexes currently tinted red keep their colour and label.
    /// </summary>
    public void ResetSpriteStates()
    {

        foreach (GameObject cell in SpriteGrid)
        {            
            if (cell.GetComponent<SpriteRenderer>().color != Color.red)
            {
                cell.GetComponent<DebugCell>().Label.text = "0";
                cell.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Forcing CellSize to 1 makes CreateGrid build exactly X by Y cells, e.g. 12 and 8 give a 12
    /// by 8 grid; call this before ConvertHexToCube, which writes into the new arrays.
    /// </summary>
    public void InitializeHexGrid(int X, int Y)
    {
        CellSize = 1.0f;
        MapSize.x = X;
        MapSize.y = Y;

        CreateGrid();
    }
    /// <summary>
    /// Replaces the cell at the hex's coordinates with a fresh one, blocked only when its type is
    /// in BlockedHexes. The scene object is linked both ways: it stores the coordinates on its
    /// CellInfo and is stored in SpriteGrid. Coordinates must lie inside the grid.
    /// </summary>
    public void ConvertHexToCube(HexInfo hex, GameObject obj)
    {
        Cell cell = new Cell();
        if (BlockedHexes.Contains(hex.HexType))
        {
            cell.isBlock = true;
        }
        CheckGrid[hex.X, hex.Y] = cell;

        obj.GetComponent<CellInfo>().X = hex.X;
        obj.GetComponent<CellInfo>().Y = hex.Y;
        SpriteGrid[hex.X, hex.Y] = obj;
    }

    void CreateGrid()
    {
        // With the default CellSize of 0.25, a 10-unit map would give 40 cells per side.
        int X = (int)(MapSize.x / CellSize); // создаем сетку размера X, в количестве по количеству клеток = размер / размер клетки
        int Y = (int)(MapSize.y / CellSize); 

        // Both arrays are recreated, dropping all earlier cells and hex objects; SpriteGrid slots
        // stay null until ConvertHexToCube fills them.
        CheckGrid = new Cell[X, Y];
        SpriteGrid = new GameObject[X, Y];
      
        Vector3 StartPosition = InitPosition; // Начальная поизция отсчета

        for (int i = 0; i < X; i++) {
            for (int j = 0; j < Y; j++) {
                CheckGrid[i, j] = new Cell();
                StartPosition.z += CellSize;
            }
            StartPosition.x += CellSize;
            StartPosition.z = InitPosition.z;
        }

    }

    /// <summary>
    /// Returns grid coordinates ordered from the goal end toward the start. SearchID tags the cells
    /// this flood writes, so values left by another search count as stale.
    /// </summary>
    public List<Vector2> FindPath(int SearchID, int initX, int initY, int finalX, int finalY)
    {
        // Hack - find point which in direction is UNBLOCK
        Vector2 _Direction = (new Vector2(finalX - initX, finalY - initY)).normalized;
        // The probe below steps 1.2 cells at a time from the start toward the goal, rounding to
        // the nearest cell, and stops at the first unblocked cell or the grid edge. It is skipped
        // when start and goal coincide, since the normalized direction is then zero.
        _Direction = _Direction * 1.2f;
        int _checkDirX = 0;
        int _checkDirY = 0;

        bool flag = false;

        _checkDirX = initX;
        _checkDirY = initY;

        float _checkDX = initX;
        float _checkDY = initY;

        while (!flag && _Direction != Vector2.zero)
        {
            _checkDX += _Direction.x;
            _checkDY += _Direction.y;

            _checkDirX = Mathf.RoundToInt(_checkDX);
            _checkDirY = Mathf.RoundToInt(_checkDY);

            if ((_checkDirX < 0) || (_checkDirY < 0) || (_checkDirX >= CheckGrid.GetLength(0)) || (_checkDirY >= CheckGrid.GetLength(1)))
                break;

           

            Cell CurrCell = CheckGrid[_checkDirX, _checkDirY];
            if (!CurrCell.isBlock)
            {
                flag = true;
            }
        }
        _checkDirX = finalX;
        _checkDirY = finalY;
        // The search budget is five times the straight-line distance, at least 10. Start (0, 0) to
        // goal (3, 4) gives 5 × 5 = 25, while a goal one cell away gives 5, raised to 10.
        float _MaxDistance = Vector2.Distance(new Vector2(_checkDirX, _checkDirY), new Vector2(initX, initY));
        _MaxDistance *= 5;
        _MaxDistance = Mathf.Clamp(_MaxDistance, 10, _MaxDistance);
        Debug.Log("MaxDistance " + _MaxDistance);

        // The flood must run before RestorePath, which only follows the values it leaves.
        CheckThisCell(SearchID, initX, initY, _checkDirX, _checkDirY, 0, (int)_MaxDistance);
        GameObject HighlightedCell = SpriteGrid[_checkDirX, _checkDirY];
        
        return RestorePath(initX, initY, _checkDirX, _checkDirY, (int)_MaxDistance);
    }

    public Vector3[] GetVectorPath(int serachID, int StartX, int StartY, int FinalX, int FinalY)
    {
        // Clears values from earlier searches first, so the new flood is not compared against
        // them.
        ResetCellStates();

        List<Vector2> ReversedPath = Instance.FindPath(serachID, StartX, StartY, FinalX, FinalY);
        // Each coordinate becomes the world position of the hex object there, so every cell on the
        // path needs its SpriteGrid slot filled.
        Vector3[] CellsPath = new Vector3[ReversedPath.Count];        

        for (int y = 0; y < ReversedPath.Count; y++)
        {
            int x = (int)ReversedPath[y].x;
            int yy = (int)ReversedPath[y].y;
            CellsPath[y] = SpriteGrid[x, yy].transform.position;
        }

        // Copied element by element in the same order, so the result still runs from the goal end
        // toward the start.
        Vector3[] reversed_CP = new Vector3[ReversedPath.Count];
        for (int i = 0; i < ReversedPath.Count; i++)
        {
            reversed_CP[i] = CellsPath[i];
        }
        return reversed_CP;
    }
    /// <summary>
    /// Greedy walk down the flood values. From the goal, each step checks the six neighbours and
    /// stops when one of them is the start; otherwise it moves to the unblocked neighbour with the
    /// lowest value below _Result. _Result is kept across steps, so each move must beat every value
    /// seen so far; if no neighbour does, the same cell is added again.
    /// </summary>
    private List<Vector2> RestorePath(int initX, int initY, int finalX, int finalY, int MaxDistance)
    {
        List<Vector2> CellsPath = new List<Vector2>();
        Vector2 FinalPosition = new Vector2(finalX, finalY);

        int _checkDirX = finalX;
        int _checkDirY = finalY;
        
        float Result = CheckGrid[finalX, finalY].value;
        float _Result = Result;

        int _newX = finalX;
        int _newY = finalY;

        // USE for drawing
        int _oldX = finalX;
        int _oldY = finalY;

        bool flag = false;

        int distance = 0;

        while (!flag)
        {
            _oldX = _newX;
            _oldY = _newY;

            for (int j = 0; j < CheckDirectionsEVEN.Length; j++)
            {

                Vector2 _direction = Vector2.zero;
                if (_oldX % 2 == 0)
                {
                    _direction = CheckDirectionsEVEN[j];
                }
                else
                {
                    _direction = CheckDirectionsODD[j];
                }
                _checkDirX = _oldX + (int)_direction.x;
                _checkDirY = _oldY + (int)_direction.y;


                if ((_checkDirX < CheckGrid.GetLength(0)) && (_checkDirY < CheckGrid.GetLength(1)) && ((_checkDirX >= 0) && (_checkDirY >= 0)))
                {

                    Cell CurrCell = CheckGrid[_checkDirX, _checkDirY];
                    float _Value = CurrCell.value;

                    if ((_checkDirX == initX) && (_checkDirY == initY))
                    {
                        flag = true;
                        break;
                    }
                    else
                    {
                        if ((!CurrCell.isBlock) && (_Value < _Result))
                        {
                            _Result = _Value;

                            _newX = _checkDirX;
                            _newY = _checkDirY;
                        }
                    }
                }
            }
            
                // Also runs in the step that finds the start, adding the cell chosen before the
                // start was seen, or repeating the current one.
                Vector2 added = new Vector2(_newX, _newY);
                CellsPath.Add(added);

                _checkDirX = _newX;
                _checkDirY = _newY;
                GameObject HighlightedCell = SpriteGrid[_checkDirX, _checkDirY];

                // The cap ends the walk after MaxDistance + 1 entries when the start is never
                // reached, e.g. 11 entries for a cap of 10.
                distance++;
                if (distance > MaxDistance)
                {
                    Debug.Log("Max distance reached, X - " + _checkDirX + " Y - " + _checkDirY);
                    flag = true;
                }

        }
        return CellsPath;
    }

    /// <summary>
    /// Recursive depth-first flood from (initX, initY): each in-bounds neighbour costs
    /// init_distance + 1 + its Priority. A neighbour is written when that cost is below its value,
    /// its value is 0, or it carries another SearchID. The goal and any cell costing more than
    /// max_distance are written, even if blocked, but not expanded; other unblocked cells that
    /// improve are written and searched from in turn. Example: with Priority 0 everywhere and a max
    /// of 10, the start's neighbours get 1 and theirs get 2, while cells at 11 are recorded but not
    /// expanded.
    /// </summary>
    private void CheckThisCell(int SearchID, int initX, int initY, int finalX, int finalY, float init_distance, int max_distance)
    {
        int _max_distance = max_distance;

        for (int i = 0; i < CheckDirectionsEVEN.Length; i++)
        {

            Vector2 _direction = Vector2.zero;
            if (initX % 2 == 0)
            {
                _direction = CheckDirectionsEVEN[i];
            }
            else
            {
                _direction = CheckDirectionsODD[i];
            }

            int _checkDirX = initX + (int)_direction.x;
            int _checkDirY = initY + (int)_direction.y;

            if ((_checkDirX >= 0) && (_checkDirY >= 0) && (_checkDirX < CheckGrid.GetLength(0)) && (_checkDirY < CheckGrid.GetLength(1)))
            {

                Cell CurrCell = CheckGrid[_checkDirX, _checkDirY];

                Vector2 _currDirection = new Vector2(_checkDirX, _checkDirY);

                float _distance2 = Vector2.Distance(_currDirection, new Vector2(initX, initY));
                // Cost counts steps plus each entered cell's Priority, not straight-line distance.
                _distance2 = init_distance + 1 + CurrCell.Priority;

                if (((_currDirection.x == finalX) && (_currDirection.y == finalY)) || (_distance2 > _max_distance))
                {
                    if ((_distance2 < CurrCell.value) || (CurrCell.value == 0) || (SearchID != CurrCell.SearhID))
                    {
                        CurrCell.value = _distance2;
                        CurrCell.SearhID = SearchID;
                        CheckGrid[_checkDirX, _checkDirY] = CurrCell;
                    }

                    GameObject _CurrNewCell = SpriteGrid[_checkDirX, _checkDirY];
                    continue;
                }
                else {
                    if (!CurrCell.isBlock)
                    {
                        if ((_distance2 < CurrCell.value) || (CurrCell.value == 0) || (SearchID != CurrCell.SearhID))
                        {
                                CurrCell.value = _distance2;
                                CurrCell.SearhID = SearchID;
                                CheckGrid[_checkDirX, _checkDirY] = CurrCell;

                                GameObject CurrCell2 = SpriteGrid[_checkDirX, _checkDirY];

                                // RECURSION
                                CheckThisCell(SearchID, _checkDirX, _checkDirY, finalX, finalY, _distance2, max_distance);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// One greedy step: returns the unblocked in-bounds neighbour nearest in a straight line to the
    /// target, keeping the earlier direction on ties. When no neighbour qualifies, it returns the
    /// start cell itself. Example: from (2, 3) toward (5, 3), neighbour (3, 2) is about 2.24 away
    /// and (3, 3) is 2 away, so (3, 3) is returned.
    /// </summary>
    public Vector2 FindNextCell(int initX, int initY, int finalX, int finalY)
    {
        float MinDistance = -1;
        Vector2 NextPosition = new Vector2(initX,initY);

        for (int i = 0; i < CheckDirectionsEVEN.Length; i++) {
            Vector2 _dir = (initX % 2 == 0) ? CheckDirectionsEVEN[i] : CheckDirectionsODD[i];
            int _checkDirX = initX + (int)_dir.x;
            int _checkDirY = initY + (int)_dir.y;

            if ((_checkDirX < 0) || (_checkDirY < 0) || (_checkDirX >= CheckGrid.GetLength(0)) || (_checkDirY >= CheckGrid.GetLength(1)))
                continue;

            Cell CurrCell = CheckGrid[_checkDirX, _checkDirY];

            if (!CurrCell.isBlock)
            {
                Vector2 _currDirection = new Vector2(_checkDirX, _checkDirY);

                float _distance2 = Vector2.Distance(_currDirection, new Vector2(finalX, finalY));
                if ((_distance2 < MinDistance) || (MinDistance == -1))
                {
                    MinDistance = _distance2;
                    NextPosition = new Vector2(_checkDirX, _checkDirY);
                }
                
            }
        }
        return NextPosition;
    }
}

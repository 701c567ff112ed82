/*
 * Builds an island's hex map from Storage data, places a Building on the hex of each city, keeps
 * the scrolled map inside its borders, spawns ambient rabbits, birds and carts, and routes presses
 * to city windows. Start fills the hex and building prefab dictionaries, and BuildMap needs them
 * before it can pick prefabs. InitializeMap then builds HexMatrix and HexGrid and passes them to
 * the Pathfinder. Each OnlineBuffer map update loads the cities once, refreshes them and restarts
 * the spawn timers. The instance set in Awake, HexMatrix, BuildingObjects, CapturedCities and the
 * AllowPress flag are state shared across these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapController : MonoBehaviour 
{
	/// <summary>
	/// Raised at the end of UpdateMap, after the cities are refreshed and the spawn timers are
	/// rescheduled.
	/// </summary>
	public static Action OnMapUpdated;

	public ScrollRect MapScroll;
	public GameObject ScrollObject;
	/// <summary>
	/// Cached only by the instance that becomes Instance in Awake.
	/// </summary>
	private Transform ScrollTransform;
	/// <summary>
	/// Each object's name must parse as an integer, or int.Parse throws. That number becomes the
	/// HexesDictionary key matched against HexInfo.HexType.
	/// </summary>
	public GameObject[] HexesList;

	public FogModel FogObj;
	public static bool LoadMapResources;

	public float BottomOffset = 50f;

	private IslandInfo CurrentIsland;

	public Color ClosedColor;
	public Color CapturedColor;
	public Color CapturedColor2;
	public Color AvaliableColor;
	public Color AvaliableColor2;
	public Color BuildedColor;

	/// <summary>
	/// Cleared at the start of UpdateCities. SpawnCart draws its start and end cities from it, and
	/// UpdateSpawn uses its count to set the cart interval.
	/// </summary>
	public List<int> CapturedCities = new List<int>();

	public GameObject CitiesRoot;

	public bool MapLoaded = false;
	public bool MapInitialized = false;

	/// <summary>
	/// One Building per placed city, in the order of the island's city list. Index 0 is treated as
	/// the first city.
	/// </summary>
	private List<Building> BuildingObjects = new List<Building>();
	private MapInfo CurrentMap = new MapInfo();
	/// <summary>
	/// Recomputed in BuildMap from the grid size. FindBorderPos uses half of each axis.
	/// </summary>
	private Vector2 MapSize = new Vector2(3994f,2577f);
	private float LastMove = 0.0f;
	public List<GameObject> BuildingList = new List<GameObject>();
	public Dictionary<int,GameObject> BuildingDictionary = new Dictionary<int,GameObject>();
	public Dictionary<int,GameObject> HexesDictionary = new Dictionary<int,GameObject>();

	public List<GameObject> CloudList = new List<GameObject>();

	private Rect ScreenRect;

	/// <summary>
	/// Holds the hexes of type 1 or 2 from the last BuildMap and serves as the pool of rabbit spawn
	/// points.
	/// </summary>
	private List<GameObject> FreeHexList = new List<GameObject>();

	//-------------------------------------------------------------------------------------
	// Hexagon math constants
	//-------------------------------------------------------------------------------------
	const float HexagonR = 108;
	/// <summary>
	/// HexagonR doubled.
	/// </summary>
	const float HexagonD = 216;
	const float Sqrt3 = 1.7320508f;
	/// <summary>
	/// Equals HexagonR times Sqrt3 (108 × 1.7320508 ≈ 187.06): the horizontal step between columns
	/// in BuildMap.
	/// </summary>
	const float HexagonX = 187.06148f;
	/// <summary>
	/// Vertical step between rows in BuildMap. Odd-numbered columns sit half of it (63.5) lower
	/// than even ones.
	/// </summary>
	const float HexagonY = 127f;

	/// <summary>
	/// Multiplies the scroll velocity per second in OnScroll.
	/// </summary>
	private float CameraSpeed = 0.33f;
	/// <summary>
	/// Gates OnPress and PressCity. Update sets it from touch or mouse input. Multi-touch, fast
	/// scrolling, SetScale and tutorial steps other than 110 clear it.
	/// </summary>
	private bool AllowPress = true;
	/// <summary>
	/// Kept apart from Width and Height: width and height size ScreenRect and the fog, not the hex
	/// grid.
	/// </summary>
	private float width = 120f;
	private float height = 80F;
	private float MoveTimeSpeed = 1f;
	private Vector3 StartPosition = new Vector3(0f,0f,0f);
	/// <summary>
	/// Indexed [column, row] and sized Height + 2 rows by BuildMap.
	/// </summary>
	public GameObject[,] HexMatrix;
	public HexInfo[,] HexGrid; //column then row
	public int Width = 5;
	public int Height = 5;

	public Transform MapRootObject;
	public Transform GlobalMapRoot;
	public Transform CloudRootObject;

	public int IslandID;
	private GameObject IslandParent;
	/// <summary>
	/// Z value forced onto the scroll object by BuildMap, MoveToBuilding and NormalizePosition.
	/// </summary>
	private float CameraZ = -500f;

	public static MapController Instance = null;

	public MagicArrow CompasArrow;

	private List<GameObject> RowsList = new List<GameObject>();
	/// <summary>
	/// Scroll velocity magnitude above which OnScroll blocks presses.
	/// </summary>
	private float MapSencity = 50f;

	public Material NormalMaterial;
	public Material SepiaMaterial;

	float lastTime = 0;
	public float _scale = 1f;
	public Camera GlobalMapCamera;
	public List<GameObject> BirdPool;
	public List<GameObject> CartPool;

	public GameObject RabbitPrefab;
	public GameObject CartPrefab;

	public static Action OnScaleChanged;
	/// <summary>
	/// The setter raises OnScaleChanged on every assignment, even when the value is unchanged.
	/// </summary>
	public float Scale
	{
		get
		{
			return _scale;
		}
		set
		{
			_scale = value;
			if (OnScaleChanged!=null)
				OnScaleChanged ();
		}
	}

	private void Awake()
	{
		// Only the first instance registers itself. Later ones leave Instance and ScrollTransform
		// alone.
		if(Instance == null)
		{
			Instance = this;
			ScrollTransform = ScrollObject.transform;
		}
		// Centred on the origin: with width 120 and height 80 this gives x -60, y -40, size
		// 120×80.
		ScreenRect = new Rect(-width/2,-height/2,width,height);
		LogController.Log("screen rect" + ScreenRect,LogController.LogType.Info);
	}

	private void ResetSize()
	{
		GetComponent<GlobalZoom> ().ResetZoom ();
	}

	// Use this for initialization
	void Start () 
	{
		OnlineBuffer.OnMapUpdate += UpdateMap;
		ServerController.OnIslandChange += ResetSize;
		// The dictionaries must be filled before BuildMap, which looks up hex prefabs by HexType.
		LoadHexList();
		LoadBuildingPrefabs();
	}


	public static Action OnMapLoaded;

	public void SpawnRabbits()
	{
		// The int overload of Random.Range excludes its maximum, so each step is 50–149. With 300
		// free hexes and a first value of 80, rabbits land at indices 80, 200 (+120) and 260
		// (+60); a further +100 reaches 360 and ends the loop. Fewer free hexes than the first
		// value spawn none.
		float segment = UnityEngine.Random.Range (50, 150);
		while( FreeHexList.Count > segment)
		{
			GameObject go = Instantiate (RabbitPrefab, FreeHexList[(int)segment].transform.position, Quaternion.identity)as GameObject;

			go.transform.SetParent (MapRootObject);
			go.SetActive (true);

			int nextAdd = UnityEngine.Random.Range( 50, 150);
			segment += nextAdd;
		}
	}
	public void SpawnBird()
	{
		 
		Vector3 SpawnPos = Vector3.zero;
		Vector3 TargetPos = Vector3.zero;
		Vector3 TargetPos1 = HexMatrix [0, 0].transform.position;
		Vector3 TargetPos2 = HexMatrix [HexMatrix.GetLength (0) - 1, HexMatrix.GetLength (1) - 1].transform.position;

		// Corner 0 starts 100 units above the first hex and flies toward the last hex; corner 1
		// starts 100 below the last and flies toward the first.
		int corner = UnityEngine.Random.Range (0, 2);
		int side = UnityEngine.Random.Range (0, 2);
		float xdist = TargetPos2.x - TargetPos1.x;
		// After halving, both bounds of the next range fall on the horizontal midpoint: first x 0
		// and last x 1000 give xdist 500 and a range of 500..500.
		xdist /= 2;
		float xpos = UnityEngine.Random.Range (TargetPos1.x+xdist/1, TargetPos2.x-xdist/1);
		SpawnPos.x = xpos;
		if (corner == 0) {
			SpawnPos.y = TargetPos1.y + 100;
			TargetPos = TargetPos2;
		} else {
			SpawnPos.y = TargetPos2.y - 100;
			TargetPos = TargetPos1;
		}

		TargetPos.x = SpawnPos.x;

		// Shifts the target x by up to xdist left or right of the spawn x, so flight paths are
		// diagonal.
		if (side > 0){
			TargetPos.x -= UnityEngine.Random.Range(0,xdist);
		}
		else
			TargetPos.x += UnityEngine.Random.Range(0,xdist);
		
		GameObject go = null;

		// Takes the first inactive bird in the pool. If every bird is active, the call spawns
		// nothing.
		foreach (GameObject o in BirdPool) {
			if (!o.activeInHierarchy) {
				go = o;
				break;
			}
		}

		if (go != null) {
			go.transform.position = SpawnPos;
			go.transform.rotation = Quaternion.identity;
			go.SetActive (true);
			go.GetComponent<BirdAI> ().Target = TargetPos;
		}
	}

	public void SetCityPriority()
	{
		// Marks the pathfinder cell under each city with priority 20. It needs the grid from
		// InitializeHexGrid, so InitializeMap calls it last.
		foreach (KeyValuePair<int, CityInfo> city in CurrentMap.CityDictionary) {
			Pathfinder.Instance.CheckGrid [city.Value.X, city.Value.Y].Priority = 20;
		}
	}

	public void StopGlobalSpawns()
	{
		Debug.Log ("Stoping global characters spawn");
		// The names must match the strings passed to InvokeRepeating in UpdateSpawn.
		CancelInvoke ("SpawnCart");
		CancelInvoke ("SpawnBird");
	}

	public void SpawnCart()
	{
		Debug.Log("Spawning cart");

		bool IsSpanDone = false;
		CityInfo Satrt = null;

		// Needs at least two captured cities so the loop below can find a different end index.
		// UpdateSpawn only schedules carts when the count is above one.
		int startCityidx = UnityEngine.Random.Range (0, Instance.CapturedCities.Count);
		int startCityID = Instance.CapturedCities [startCityidx];
		Satrt = CurrentMap.GetCityInfo (startCityID);

		CityBalance city1 = BalanceController.Instance.GetCityBalance (startCityID);

		int x1 = Satrt.X;
		int y1 =  Satrt.Y;

		int _endCityidx = startCityidx;
		while (_endCityidx == startCityidx)
			_endCityidx = UnityEngine.Random.Range (0, Instance.CapturedCities.Count);
		
		int endCityID = Instance.CapturedCities [_endCityidx];
		CityInfo End = CurrentMap.GetCityInfo(endCityID);

		int x2 = End.X;
		int y2 = End.Y;

		Vector3[] Path = Pathfinder.Instance.GetVectorPath (1, x1, y1, x2, y2);

		GameObject cart = null;

		foreach (GameObject o in CartPool) {
			if (!o.activeInHierarchy) {
				cart = o;
				break;
			}
		}
		// A cart is sent only if the pool has a free one and the path has more than two points.
		if (cart != null && Path.Length > 2) {
			cart.GetComponent<GlobalAI> ().Path = Path;
			cart.SetActive (true);
		}
	}

	public virtual void InitializeMap()
	{
		Debug.Log ("Initializing map");
		// IslandID must match Player before BuildMap, which names the island parent and reads
		// hexes with it.
		IslandID = Player.IslandID;
		CurrentMap = Storage.Instance.GetMapInfo (IslandID);
		Width = CurrentMap.Width;
		Height = CurrentMap.Height;
		BuildMap ();
		MapInitialized = true;

		// With width 120 and height 80: w = 120 × 187.06 × 0.5 ≈ 11223.7, h = 80 × 127 × 0.73 =
		// 7416.8, and z = 222.5.
		float w = this.width * MapController.HexagonX * 0.5f;
		float h = this.height * MapController.HexagonY * 0.73f;
		float z = h * 0.03f;
		this.FogObj.SetPos (0,z,0);
		this.FogObj.SetSize (w,h);

		// Sized from HexGrid, which includes the two extra rows BuildMap appends.
		Pathfinder.Instance.InitializeHexGrid (this.HexGrid.GetLength (0), this.HexGrid.GetLength (1));
		HexInfo hex;

		HexInfo[,] tempHexGrid = this.HexGrid;
		int row = tempHexGrid.GetLength (0);
		int column = tempHexGrid.GetLength (1);

		for (int i = 0; i < row; i++) {
			for (int j = 0; j < column; j++) {
				hex = tempHexGrid [i, j];
				// The HexMatrix object is picked by the HexInfo's own X and Y, not by the loop
				// indices.
				Pathfinder.Instance.ConvertHexToCube (hex, this.HexMatrix [hex.X, hex.Y]);
			}
		}

		SetCityPriority ();

		// Starts every cart inactive so the whole pool is free for SpawnCart.
		foreach (GameObject go in CartPool) {
			go.SetActive (false);
		}
	}


	public void UpdateHexesColors()
	{
		int z = 0;
		for(int i = 0; i < Width; i++)
		{
			for(int j = 0; j  < Height; j++)
			{

				GameObject o = HexMatrix[i,j];
				// The first two columns and the first two rows get the sepia material; all other
				// hexes get the normal one.
				if (i<=1 || j<=1)
				{
					o.GetComponent<SpriteRenderer> ().material = SepiaMaterial;
				}
				else {
					o.GetComponent<SpriteRenderer> ().material = NormalMaterial;
				}
				z++;
			}
		}
	}


	void FixedUpdate() 
	{
		// The compass shows only when an available city exists and the camera is more than 90
		// units from it in x/y.
		Building closest = GetClosestActiveCity ();

		if (closest != null) {
			Vector3 p2 = closest.transform.position;
			float distance = Vector2.Distance (GlobalMapCamera.transform.position, p2);
			if (distance > 90f) {
				CompasArrow.UpdatePosition (p2);
				CompasArrow.SetVisible (true);
			} else {
				CompasArrow.SetVisible (false);
			}
		}
		else
			CompasArrow.SetVisible (false);
	}
	void OnDisable()
	{
		CompasArrow.SetVisible (false);
	}

	public void CleanHexes()
	{
		// Destroying the island parent removes every row and hex object. HexMatrix keeps its
		// references until the next BuildMap replaces it.
		if (IslandParent != null) {
			IslandParent.SetActive (false);
			Destroy (IslandParent);
		}
	}
	
	public void LoadHexList()
	{
		
		foreach(GameObject go in HexesList)
		{
			int n = int.Parse (go.name);
			// With duplicate names or types, the first entry wins here and in LoadBuildingPrefabs.
			if (!HexesDictionary.ContainsKey (n)) {
				HexesDictionary.Add (n, go);
			}
		}
	}

	public void LoadBuildingPrefabs()
	{
		foreach (GameObject go in BuildingList) {
			int n = go.GetComponent<Building> ().BuildingType;
			if (!BuildingDictionary.ContainsKey (n)) {
				BuildingDictionary.Add (n, go);
			}
		}
	}


	public GameObject GetBuildingPrefab(int key)
	{
		if (BuildingDictionary.ContainsKey (key)) {
			return BuildingDictionary [key];
		}

		// LoadCities skips any city whose type has no prefab.
		return null;
	}

	public void BuildMap()
	{
		//------------------Calculate grid Pattern-----------------------------	
		float mapW = (this.Width-1)*MapController.HexagonX;
		float mapH = (this.Height-1)*MapController.HexagonY;
		MapSize = new Vector2 (mapW*0.075f,mapH*0.065f);
		LogController.Log ("map Width=" +MapSize.x, LogController.LogType.Info);
		this.StartPosition = new Vector3 (-mapW*0.5f, mapH * 0.6f, 0f);

		Vector3 pos = new Vector3 (this.StartPosition.x, this.StartPosition.y, this.StartPosition.z);
		ScrollObject.transform.localPosition = new Vector3 (0, 0, CameraZ);
		bool oddRow = true;
		int rowOffset = 2;
		//add 2 fake row to fit image
		this.HexMatrix = new GameObject[Width,Height+rowOffset];
		this.HexGrid = new HexInfo[Width,Height+rowOffset];
		float radius = HexagonR;
		float diameter = radius * 2;
		int hexCounter = 0;
		int rowCounter = 0;
		FreeHexList.Clear ();
		IslandParent = new GameObject ();
		//local map parentObject
		IslandParent.name = "Island"+IslandID;
		IslandParent.transform.SetParent (MapRootObject);
		IslandParent.transform.localScale = Vector3.one;
		IslandParent.transform.localPosition = Vector3.zero;
		Vector3 hexScale = new Vector3 (100, 100, 1);
		// Each row gets two containers: even columns go into the first and odd columns into the
		// second.
		for(int j = 0; j  < (Height + rowOffset); j++)
		{
			GameObject row = new GameObject ();
			row.transform.SetParent (IslandParent.transform);
			row.transform.localScale = Vector3.one;
			row.name = "row" + rowCounter;

			GameObject row2 = new GameObject ();
			row2.transform.SetParent (IslandParent.transform);
			row2.transform.localScale = Vector3.one;
			row2.name = "row" + rowCounter;

			for(int i = 0; i  < this.Width; i++)
			{
				GameObject selected_hex;
				HexInfo info;

				if (j < Height) {
					info = Storage.Instance.GetMapHex (IslandID, i, j);
				} else {
					//add 'fake rows'
					info = new HexInfo ();
					// Extra rows get a random type from 1 to 11, since the int maximum is
					// excluded.
					info.HexType = UnityEngine.Random.Range (1, 12);
				}
				HexGrid [i, j] = info;
				//main list with hexes objects
				//field index i  - column, j - row
				if (HexesDictionary.ContainsKey (info.HexType)) {
					selected_hex = HexesDictionary [info.HexType];
				} else {
					// Unknown types fall back to prefab 1. The lookup throws if HexesDictionary
					// has no key 1.
					selected_hex = HexesDictionary [1];
				}
				GameObject obj = Instantiate (selected_hex, pos, selected_hex.transform.rotation) as GameObject;
				Vector3 _pos = pos;

				if (i % 2 == 0) {
					_pos.y += 63.5f;
					obj.transform.SetParent (row.transform);
					// rowCounter rises by 2 per row, so row 0 uses sorting orders 0 and 1, row 1
					// uses 2 and 3, and lower rows draw over upper ones.
					obj.GetComponent<SpriteRenderer>().sortingOrder = rowCounter;
				}
				else
				{
					obj.transform.SetParent (row2.transform);
					obj.GetComponent<SpriteRenderer>().sortingOrder = 1+rowCounter;
				}

				obj.transform.localScale = hexScale;
				obj.transform.SetAsLastSibling();
				// Set after parenting, so this local position is the one that counts, not the
				// position passed to Instantiate.
				obj.transform.localPosition = _pos;
				obj.name = "Hex_" + hexCounter;
				this.HexMatrix [i, j] = obj;
				pos.Set (pos.x + MapController.HexagonX, pos.y, pos.z);
				hexCounter++;

				if (info.HexType == 1 || info.HexType == 2) {
					FreeHexList.Add (obj);
				}
			}
			// Each new row resets x to the start and moves down one HexagonY.
			pos.Set (StartPosition.x, pos.y - MapController.HexagonY, pos.z);
			rowCounter+=2;
		}
	}
		
	#region cityMoving

	private Building GetClosestActiveCity()
	{
		// -1 marks "none found yet", so the first available city is always taken, then replaced by
		// any nearer one.
		float distance = -1f;

		// Measured from Camera.main, while FixedUpdate measures its threshold from
		// GlobalMapCamera.
		Vector2 CurrentPosition = Camera.main.transform.position;


		Building go=null;
		for(int i = 0; i  < BuildingObjects.Count; i++)
		{
			if (BuildingObjects [i].getStatus () == BuildingStatus.Avaliable) {

				Vector2 Pos = BuildingObjects [i].gameObject.transform.position;
				float dist = Vector2.Distance (CurrentPosition, Pos);

				if (dist < distance || distance < 0) {
					distance = dist;
					go = BuildingObjects [i];
				}
			}
		}
		return go;
	}

	/// <summary>
	/// Same search as GetClosestActiveCity, but over captured cities and measured from targetPos.
	/// </summary>
	private Building GetClosestCapturedCity(Vector2 targetPos)
	{
		float distance = -1f;

		Building go=null;
		for(int i = 0; i  < BuildingObjects.Count; i++)
		{
			if (BuildingObjects [i].getStatus () == BuildingStatus.Captured) {
				
				Vector2 Pos = BuildingObjects [i].gameObject.transform.position;
				float dist = Vector2.Distance (Pos, targetPos);

				if (dist < distance || distance < 0) {
					distance = dist;
					go = BuildingObjects [i];
				}
			}
		}
		return go;
	}

	public void MoveToCity()
	{
		// Throttles moves to one per MoveTimeSpeed: with LastMove at 10.0, a call at 10.6 is
		// ignored and a call at 11.2 moves. LastMove 0 means no move has happened yet.
		if (((Time.time - LastMove) < MoveTimeSpeed) && LastMove>0.0f)
			return; 
		
		Building go = GetClosestActiveCity ();

		if (go != null) {
			MoveToBuilding (go);
		}
	}

	public void MoveToBuilding(Building build,bool isImmediately = false)
	{
		Vector3 targetPos = build.transform.position;

		Vector2 MapPosition = (Vector2)targetPos;
		Vector2 ScrollMapPosition = (Vector2)ScrollObject.transform.localPosition;
		Vector2 posOrg = new Vector2 (MapPosition.x - ScrollMapPosition.x, MapPosition.y - ScrollMapPosition.y);
		// The scroll object keeps its CameraZ depth and only takes the building's x and y.
		Vector3 targetPosition = new Vector3 (MapPosition.x, MapPosition.y,CameraZ);

		if (isImmediately)
		{
			ScrollObject.transform.position = targetPosition;
		}
		else 
			ScrollObject.transform.positionTo(MoveTimeSpeed, targetPosition, false);
		
		LastMove = Time.time; 
	}

	public void MoveToFirstCity()
	{
		// Needs at least one loaded city: indexing an empty list throws before the null check.
		// OpenFirstCity and GetFirstCityID have the same requirement.
		Building go = BuildingObjects[0];

		if (go != null) {
			MoveToBuilding (go);
		}
	}
		
	public Building GetCity(int i)
	{
		// Index follows load order in LoadCities.
		return BuildingObjects [i];
	}

	public Building GetCityByID(int id)
	{
		for (int i = 0; i < BuildingObjects.Count; i++) {
			// Matches StaticCityID, while GetFirstCityID returns DynamicCityID.
			if (BuildingObjects[i].StaticCityID == id)
				return BuildingObjects[i];
		}
		return null;
	}
		
	public void OpenFirstCity()
	{
		Building build = BuildingObjects[0];
		build.OnPress ();
	}

	public int GetFirstCityID()
	{
		return BuildingObjects [0].DynamicCityID;
	}

	#endregion

	public void UpdateMap()
	{
		Debug.Log("Updating map");
		// Cities are built only once per MapLoaded. Later updates only refresh them.
		if (!MapLoaded) {
			LoadCities ();
		}
		UpdateCities ();

		UpdateSpawn ();

		if (OnMapUpdated != null) {
			OnMapUpdated.Invoke ();
		}
	}

	public void UpdateSpawn()
	{
		Debug.Log("Updating global spawns");
		CancelInvoke ("SpawnBird");
		// Birds spawn every 10 s, starting after 10 s.
		InvokeRepeating ("SpawnBird", 10f, 10f);

		CancelInvoke ("SpawnCart");
		if (MapController.Instance.CapturedCities.Count > 1) {
			// The interval is 50 − 1.25 × count seconds: 2 cities give 47.5 s, 10 give 37.5 s, and
			// 20 give 25 s.
			float offset = 25f - (25f * (MapController.Instance.CapturedCities.Count / 20f));
			InvokeRepeating ("SpawnCart", 25f + offset, 25f + offset);
		} else {

			Debug.Log("Cant spawn carts, not enough captured cities");
		}
	}

	public bool IsIslandFinished()
	{
		// CurrentIsland is set in LoadCities, so this needs the cities loaded first.
		int city_id = CurrentIsland.LastCityID;
		CityBalance cb = BalanceController.Instance.GetCityBalance (city_id);
		bool res = cb.Captured > 0;
		return res;
	}

	public bool HasNextIslandMap()
	{
		// For IslandID 3 this loads "Island4/Hex_4". A null result means there is no next map.
		string loadFileName = "Island" + (Player.IslandID+1) + "/Hex_" + (Player.IslandID+1);
		SimpleJSON.JSONNode checkFile = TextController.LoadJsonFile (loadFileName);
		return checkFile != null;
	}

	public void NextIsland()
	{
		if (IsIslandFinished ()) {
			ServerController.Instance.SetIsland (Player.IslandID + 1);
			LogController.Log ("To next island!", LogController.LogType.Info);
		} else 
			LogController.Log ("Last City not finished", LogController.LogType.Info);
	}

	#region events

	public bool IsEventOnMap(int event_id)
	{
		// Returns false for any ID.
		return false;
	}

	public void RefreshEvents ()
	{
	}
	#endregion

	#region neighbours
	/// <summary>
	/// Returns the cell offset by radius in one of six directions. (4,4) with index 1 and radius 2
	/// gives (6,2). Any index outside 0–5 gives (0,0).
	/// </summary>
	public Vector2 getNearHex (int x ,  int y , int index , int radius)
	{
			if (index>=0 && index < 6)
			{
				if (index == 0)
				{
					return new Vector2 (x + radius , y);
						
				}else 
				if (index == 1)
				{
					return new Vector2 (x + radius , y -radius );
						
				}else 
				if (index == 2)
				{
					return new Vector2 (x , y - radius);
						
				}else 
				if (index == 3)
				{
					return new Vector2 (x - radius , y - radius);
						
				}else 
				if (index == 4)
				{
					return new Vector2 (x - radius , y);
						
				}else 
				if (index == 5)
				{
					return new Vector2 (x , y + radius);
						
				}
			
			}
			return new Vector2 (0,0);
	}
	#endregion

	#region pressCity

	public virtual void PressCity(int ID)
	{
		LogController.Log("Tutorial:"+ TutorialEngine.InProgress, LogController.LogType.Info);

		// Cancels the capture and build-in tutor steps when the pressed city is not the tutor's
		// current city.
		if (!AdditionalTutor.Instance.Get.CheckCurCityID (ID)) {
			AdditionalTutor.Instance.Get.TutorailStep (AdditionalTutor.CAPTURE, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
			AdditionalTutor.Instance.Get.TutorailStep (AdditionalTutor.BUILD_IN, 1, AdditionalTutor.CHECK_TYPE.CANCEL);
		}


		if (TutorialEngine.InProgress) {
			// Tutorial step 110 always opens the capture window. Any other tutorial step blocks
			// the press.
			if (TutorialEngine.Instance.CurrentStepID == 110) {
				CityBalance cb = BalanceController.Instance.GetCityBalance (ID);
				Interface.Instance.OpenCityCapture ();
				return;
			} else {
				AllowPress = false;
			}
		}

		if (AllowPress) {
			
			CityBalance cb = BalanceController.Instance.GetCityBalance (ID);
			// An uncaptured city opens the capture window; a captured one opens the build window.
			if (cb.Captured == 0) {
				//City not captured
				AdditionalTutor.Instance.Get.TutorailStep (AdditionalTutor.CAPTURE, 1, AdditionalTutor.CHECK_TYPE.ACTION);
				Interface.Instance.OpenCityCapture ();
			} else {
				//City captured open construct
				AdditionalTutor.Instance.Get.TutorailStep (AdditionalTutor.BUILD_IN, 1, AdditionalTutor.CHECK_TYPE.ACTION);
				Interface.Instance.OpenBuildCityWindow ();
			}
		}			
	}

	public void LoadCities()
	{
		// Destroys the previous buildings so reloading does not duplicate them.
		CleanMap();
		int islandID = this.IslandID;
		CurrentMap = Storage.Instance.GetMapInfo(islandID);
		CurrentIsland = BalanceController.Instance.GetIsland (islandID);
		int MapCapacity = CurrentMap.GetCityCount ();
		for (int i = 0; i < CurrentIsland.CityList.Count; i++) {
			int cityID = CurrentIsland.GetCityAtIndex (i);

			CityInfo info = Storage.Instance.GetCityInfo (IslandID, cityID);

			if (info != null) {
				GameObject prefab = GetBuildingPrefab (info.CityType);
				if (prefab != null) {
					GameObject go = HexMatrix [info.X, info.Y];
					int order = go.GetComponent<SpriteRenderer>().sortingOrder;
					if (go != null) {
						// Raised 0.38 in world y. The 0.01 scale under a hex scaled by 100 gives
						// the building unit size.
						Vector3 targetParent = new Vector3 (go.transform.position.x, go.transform.position.y + 0.38f, 0f);
						GameObject Building = Instantiate (prefab, targetParent, Quaternion.identity) as GameObject;
						Building.transform.SetParent (go.transform);
						Building.transform.localScale = new Vector3 (0.01f, 0.01f, 1f);
						HexInfo info1 = CurrentMap.GetHexInfo(info.X,info.Y);
						// On hex type 13, the building's local y is set to 0.65.
						if(info1.HexType == 13)
						{
							Vector3 local_pos = Building.transform.localPosition;
							local_pos.y = 0.65f;
							Building.transform.localPosition = local_pos;
						}

						Building BuildingInfo = Building.GetComponent<Building> ();
						BuildingInfo.SetCity (info.CityID,info.CityType);
						// Uses the hex's sorting order so the building draws with its hex.
						BuildingInfo.SetLayer (order);
						BuildingObjects.Add (BuildingInfo);
					}
				}
			}
		}
		// Listeners run before MapLoaded is set, so they still see it as false.
		if(OnMapLoaded!=null)
			OnMapLoaded();

		MapLoaded = true;
	}

	public void UpdateCities()
	{
		// Cleared before each building refreshes.
		CapturedCities.Clear ();
		LogController.Log ("Update Cities", LogController.LogType.Info);
		foreach (Building build in BuildingObjects)
		{
			build.UpdateBuilding ();
		}
		AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.CAPTURE,0,AdditionalTutor.CHECK_TYPE.CHECK_END);
	}

	public void CleanMap()
	{
		for (int i = 0; i < BuildingObjects.Count; i++) {
			Building build = BuildingObjects [i];
			Storage.DestroyThis (build.gameObject);
		}
		// Replaced rather than cleared, so the old Building objects are only destroyed through
		// Storage.DestroyThis.
		BuildingObjects = new List<Building> ();
	}
	#endregion

	public void SetScale ( float scale )
	{
		// Blocks presses during zoom, then assigns through the Scale property so OnScaleChanged
		// fires.
		AllowPress = false;
		this.Scale = scale;
	}

	#region Scroll
	public void DisableScroll()
	{
		MapScroll.horizontal = false;
		MapScroll.vertical = false;
	}

	public void EnableScroll()
	{
		MapScroll.horizontal = true;
		MapScroll.vertical = true;
	}

	Vector3 FindBorderPos(Vector2 original,Vector2 mapPos,Vector2 dir)
	{
		// Uses the BottomOffset field (50), unlike NormalizePosition, which has a local of the
		// same name.
		float top = - (Interface.Instance.UIHeight / 2) + BottomOffset;
		float bot = Interface.Instance.UIHeight / 2;

		float left = -(Interface.Instance.UIWidth /2);
		float right = Interface.Instance.UIWidth /2;
		float mapWidth = MapSize.x/2;
		float mapHeight = MapSize.y/2;
		Vector3 powerPos = (Vector3)mapPos; 

			// Positive dir.y clamps against the top edge and negative against the bottom. The
			// horizontal check then runs on the already adjusted position.
			if (dir.y > 0)
			{	//close to bot 
				if (mapPos.y - mapHeight >= top)
				{
					powerPos = new Vector3 (mapPos.x,top+mapHeight,0);
				}
			}else 
				if (dir.y < 0)
				{	// close to top
						if (mapPos.y + mapHeight <= bot)
						{
							powerPos = new Vector3 (mapPos.x,bot-mapHeight,0);
						}
				
				}
		mapPos = powerPos;
		if (dir.x > 0)
		{	//close to left
			if (mapPos.x - mapWidth >= left)
			{
				powerPos = new Vector3 (left+mapWidth,mapPos.y,0);
			}
		}else 
			if (dir.x < 0)
			{	// close to right
				if (mapPos.x + mapWidth <= right)
				{
					powerPos = new Vector3 (right-mapWidth,mapPos.y,0);
				}

			}

		return powerPos;
	}

	public void OnScroll( Vector2 dir )
	{
		// Ignores the passed value and reads the ScrollRect velocity instead.
		dir = MapScroll.velocity;
		if (dir.magnitude > MapSencity)
		{
			AllowPress = false;
		}
		Vector3 pos = ScrollObject.transform.localPosition;
		// Moves against the velocity: a velocity of (300, 0) at deltaTime 0.02 shifts x by −1.98.
		pos.x -= dir.x * this.CameraSpeed*Time.deltaTime;
		pos.y -= dir.y * this.CameraSpeed*Time.deltaTime;

		Vector3 testpos = NormalizePosition(pos);
		ScrollObject.transform.localPosition = testpos;
	}

	void Update()
	{
		// On mobile, exactly one touch allows presses. On desktop a left click allows them, and
		// nothing here clears them.
		if (Application.isMobilePlatform)
		{
			if (Input.touchCount == 1)
			{
				AllowPress = true;
			}
			else
				AllowPress = false;
		}
		else 
		{
			if (Input.GetMouseButtonDown(0))
			AllowPress = true;
		}
	}

	void LateUpdate() {
		// Clamps after all movement in the frame, so tweens and scrolling cannot leave the map.
		if(MapInitialized){
			NormalizeMapPosition ();
		}
	}

	public void NormalizeMapPosition() {
		ScrollObject.transform.localPosition = NormalizePosition(ScrollObject.transform.localPosition);
	}

	public Vector3 NormalizePosition(Vector3 mapPos)
	{
		float scale = this.Scale;
		// Scales below 1 are treated as 1.
		if (scale < 1f) {
			scale = 1f;
		}

		float zoom_border = 0.2f * scale;
		float y_offset = -15f;
		float BottomOffset = 100f;

		float x_offset = -15f;
		float RightOffset = 15f;

		float scaleDivider = 0.34f + (scale/1.5f);

		float mapW = this.MapSize.x / 2;
		float mapH = this.MapSize.y / 2;

		Vector3 MapPosMin = MapController.Instance.HexMatrix [0, 0].transform.position;
		Vector3 MapPosMax =
			MapController.Instance.HexMatrix [MapController.Instance.HexMatrix.GetLength(0)-1, MapController.Instance.HexMatrix.GetLength(1)-1].transform.position;
		// The margin grows with zoom: at scale 1 it is 125 horizontally and 75 vertically; at
		// scale 2 it is 215 and 129.
		float ScaleMul = 0.28f + scale * 0.72f;
		float right = 125 * ScaleMul;
		float up = 75 * ScaleMul;

		// Rows go down in y, so the last hex holds the lowest y and the first the highest. If the
		// range inverts, the later check wins.
		if (mapPos.y <= (MapPosMax.y+up)) {
			mapPos = new Vector3 (mapPos.x, MapPosMax.y+up, 0);
		}
		if(mapPos.y >= (MapPosMin.y-up))
		{
			mapPos = new Vector3 (mapPos.x, MapPosMin.y-up, 0);
		}
		if(mapPos.x <= (MapPosMin.x+right))
		{
			mapPos = new Vector3 (MapPosMin.x+right, mapPos.y, 0);
		}
		if(mapPos.x >= (MapPosMax.x-right))
		{
			mapPos = new Vector3 (MapPosMax.x-right, mapPos.y, 0);
		}


		// The depth is always reset to CameraZ.
		mapPos.z = CameraZ;
		return mapPos;
	}
	#endregion

	#region Events


	private GameObject GetSelectedObject()
	{
		PointerEventData pointerData = new PointerEventData (EventSystem.current);
		pointerData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerData, results);
		// Returns the first hit that has a MapObject, in the order RaycastAll reports them.
		foreach( RaycastResult rs in results )
		{
			if(rs.gameObject.GetComponent<MapObject>() )
			{
				return rs.gameObject;
			}
		}
		return null;
	}

	public void OnPress()
	{
		if (AllowPress)
		{
			GameObject obj = GetSelectedObject ();
			if (obj != null)
			{
				MapObject Building = obj.GetComponent<MapObject> ();
				Building.OnPress ();
			}
		}
	}

	public int GetLastIslandID()
	{
		// Returns the island's last city ID, or 0 before any island is loaded. GetFirstIslandID
		// follows the same rule.
		if (CurrentIsland!=null)
			return CurrentIsland.LastCityID;
		return 0;
	}
	public int GetFirstIslandID()
	{
		if (CurrentIsland != null)
			return CurrentIsland.GetFirstCityID ();
		return 0;
	}


	#endregion
}
public class CityInfo
{
	/// <summary>
	/// X is the HexMatrix column and Y the row where LoadCities places the building.
	/// </summary>
	public int CityType; //index in list of buildings prefabs
	public int X;
	public int Y;
	public int CityID;
	public CityInfo() {
	}
}

public class MapObject : MonoBehaviour
{
	/// <summary>
	/// Base press handler that GetSelectedObject's hits receive, which by default only logs.
	/// </summary>
	public virtual void OnPress()
	{
		LogController.Log ("press", LogController.LogType.Info);
	}
}

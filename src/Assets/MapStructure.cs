/*
 * Holds one island's hex grid and its cities. The grid is a fixed array sized by the constructor's
 * w and h and indexed x then y through AddHex and GetHex; cities sit in an IndexedDictionary that
 * is read either by ID or by position.
 */
using System.Collections.Generic;

public class MapStructure {
	public int IslandID;
	public int Height;
	public int Width;
	
	//Map Matrix
	private HexInfo[,] MapMatrix;
	//City List
	private IndexedDictionary CityDictionary = new IndexedDictionary ();

	//Constructor
	public MapStructure (int w, int h){
		MapMatrix = new HexInfo[w,h];
		Width = w;
		Height = h;
	}

	//Add new city
	public void AddCity(int id, CityInfo city) {
		// A second city under an existing ID is ignored, so the first one added stays.
		if (CityDictionary.ContainsKey (id) == false) {
			CityDictionary.Add(id, city);
		}
	}

	public CityInfo GetCity (int ID) {
		if (CityDictionary.ContainsKey (ID))	
		{
			return (CityInfo)CityDictionary[ID];
		}
     	else 	{
			return null;
		}
	}

	public CityInfo GetCityWithIndex (int Index) {
		var obj = CityDictionary.ElementAtIndex(Index);
		if (obj != null)	
		{
			return (CityInfo)obj;
		}
     	else 	{
			return null;
		}
	}

	public int GetCityCount () {
		return CityDictionary.Count;
	}

	//Add new hex
	public void AddHex(int x, int y, HexInfo hex) {
		MapMatrix[x, y] = hex;
	}

	//Get hex by coordinates
	public HexInfo GetHex(int x, int y) {
		return MapMatrix[x, y];	
	}	
}

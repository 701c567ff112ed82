/*
 * Turns Inspector lists of battle sprites, prefabs and materials into name-keyed dictionaries in
 * Awake, outside editor mode. Its getters build keys from unit IDs. Several of them fall back to
 * the default IDs 1, 9, 17 and 25 for unit types 1 to 4. It also keeps a ring of cannon particle
 * effects: CannosFXSpawnRequest creates ten once, and CannonFXActivateRequest then cycles through
 * them, so the spawn call must come first.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleStorage : MonoBehaviour
{
    
    public static BattleStorage Instance;

    //Map
    public List<Sprite> BattleObjects = new List<Sprite>();
    public List<Sprite> ArmyObjects = new List<Sprite>();
    public List<Sprite> ButtonIconsList = new List<Sprite>();

    public Dictionary<string, Sprite> EnviromentTextures = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> ArmyTextures = new Dictionary<string, Sprite>();


    public Sprite[] BannersBlue;
    public Sprite[] BannersRed;

    public Dictionary<string, GameObject> TypedDeadDictionary = new Dictionary<string, GameObject>();
    public Dictionary<string, Sprite> DeadSpriteDictionary = new Dictionary<string, Sprite>();
    public Dictionary<string, Material> UnitMaterials = new Dictionary<string, Material>();

    public List<GameObject> DeadTypeList = new List<GameObject>();

    public List<Sprite> DeadSpriteList = new List<Sprite>();

    public List<Material> UnitMaterialsList;

    //VFX Resources
    public GameObject CannonFX;
    public GameObject[] CannonsFX;
    /// <summary>
    /// Slot the next cannon effect activation will use.
    /// </summary>
    public int Active_CannonFX_Index;

    public Sprite[] RewardTypes;

    public GameObject[,] DeadObjectsPool = new GameObject[4, 50];//type  count

    //Music effects
    [System.Serializable]

    public class UnitSoundEffects
    {
        public List<AudioClip> RangedSounds;
        public List<AudioClip> MeleeSounds;
        public List<AudioClip> WalkSounds;
    }

    public List<UnitSoundEffects> UnitsSoundEffects;

    //Battle UI
    public List<GameObject> SpellIconPrefabs;
    public List<Sprite> SpellIcons = new List<Sprite>();
    public Dictionary<string, Sprite> SpellIconsDictionary = new Dictionary<string, Sprite>();


    /// <summary>
    /// MainController.Instance must exist before this runs.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        if (MainController.Instance.MapMode != MainController.MapModes.Editor)
        {
            //Building map
            LoadSprites();
            //Dead Icons
            LoadDeadSprites();
            //Dead Objects
            LoadDeadObjects();
            //Spell Icons
            LoadSpellIcons();
        }


    }

    /// <summary>
    /// Null entries are skipped, and a later sprite with the same name replaces an earlier one.
    /// </summary>
    public void LoadSpellIcons()
    {
        foreach (Sprite s in SpellIcons)
        {
            if (s != null)
            {
                if (SpellIconsDictionary.ContainsKey(s.name))
                {
                    SpellIconsDictionary[s.name] = s;
                }
                else
                {
                    SpellIconsDictionary.Add(s.name, s);
                }
            }
        }
    }

    /// <summary>
    /// IDs are 1-based: ID 3 returns index 2, and IDs above Count return the first prefab.
    /// </summary>
    public GameObject GetSpellIconPrefab(int ID)
    {
        if (ID <= SpellIconPrefabs.Count)
        {
            return SpellIconPrefabs[ID - 1];
        }
        else
        {
            return SpellIconPrefabs[0];
        }
    }

    /// <summary>
    /// Keys are numeric strings; unknown IDs fall back to "1", which must be present.
    /// </summary>
    public Sprite GetSpellIcon(int ID)
    {
        string tname = ID.ToString() + "";
        if (SpellIconsDictionary.ContainsKey(tname))
        {
            return SpellIconsDictionary[tname];
        }
        else
        {
            return SpellIconsDictionary["1"];
        }
    }

    /// <summary>
    /// Tries "unit"+ID first. Otherwise the unit type picks a default icon: type 2 gives "unit9".
    /// </summary>
    public Sprite GetIconImage(int ID)
    {
        string name = "unit" + ID;
        if (Storage.Instance.UnitDictionaryIconsSmall.ContainsKey(name))
        {
            return Storage.Instance.UnitDictionaryIconsSmall[name];
        }
        else
        {
            int Type = BattleController.Instance.GetUnitType(ID);
            if (Type == 1)
            {
                ID = 1;
            }
            else if (Type == 2)
            {
                ID = 9;
            }
            else if (Type == 3)
            {
                ID = 17;
            }
            else if (Type == 4)
            {
                ID = 25;
            }
            return Storage.Instance.UnitDictionaryIconsSmall["unit" + ID];
        }
    }

    //Cannon FX
    public void CannosFXSpawnRequest()
    {
        // Only the first call creates the effects, parented under ArmyRoot; later calls find the
        // array filled.
        if (CannonsFX.Length == 0)
        {
            CannonsFX = new GameObject[10];
            for (int i = 0; i < CannonsFX.Length; i++)
            {
                CannonsFX[i] = GameObject.Instantiate(CannonFX, Vector3.zero, Quaternion.identity) as GameObject;
                CannonsFX[i].transform.SetParent(BattleController.Instance.ArmyRoot.transform);
            }
        }
    }

    /// <summary>
    /// Round robin: after slot 9 it wraps to 0, so the eleventh shot reuses the first effect.
    /// </summary>
    public void CannonFXActivateRequest(Vector3 pos)
    {
        CannonsFX[Active_CannonFX_Index].transform.position = pos;
        CannonsFX[Active_CannonFX_Index].SetActive(true);
        CannonsFX[Active_CannonFX_Index].GetComponent<ParticleSystem>().Play(true);
        Active_CannonFX_Index++;
        if (Active_CannonFX_Index > CannonsFX.Length - 1)
        {
            Active_CannonFX_Index = 0;
        }
    }

    //Загружаем спрайты
    public void LoadSprites()
    {
        LoadEnviroment();
        LoadArmyTextures();
    }

    /// <summary>
    /// Keys such as "obj_5" and "area_5" are what BattleMap looks up; duplicate names make
    /// Dictionary.Add throw.
    /// </summary>
    public void LoadEnviroment()
    {
        foreach (Sprite s in BattleObjects)
        {
            if (s != null)
            {
                EnviromentTextures.Add(s.name, s);
            }
        }
    }

    /// <summary>
    /// Team 2 uses red banners and every other team uses blue; SquadType is a direct array index.
    /// </summary>
    public Sprite GetBannerIcon(int SquadType, int TeamID)
    {
        if (TeamID == 2)
        {
            return BannersRed[SquadType];
        }
        else
        {
            return BannersBlue[SquadType];
        }
    }

    /// <summary>
    /// Entries are not null-checked here, and duplicate names make Add throw.
    /// </summary>
    public void LoadArmyTextures()
    {
        foreach (Sprite s in ArmyObjects)
        {
            ArmyTextures.Add(s.name, s);
        }
    }

    public Sprite GetEnviromentByName(string name)
    {
        if (EnviromentTextures.ContainsKey(name))
        {
            return EnviromentTextures[name];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Unknown names fall back to "army_0".
    /// </summary>
    public Sprite GetArmyTextureByName(string name)
    {
        if (ArmyTextures.ContainsKey(name))
        {
            return ArmyTextures[name];
        }
        else
        {
            return ArmyTextures["army_0"];
        }
    }

    /// <summary>
    /// The first sprite with a given name wins.
    /// </summary>
    private void LoadDeadSprites()
    {
        foreach (Sprite s in DeadSpriteList)
        {
            if (!DeadSpriteDictionary.ContainsKey(s.name))
            {
                DeadSpriteDictionary.Add(s.name, s);
            }
        }
    }

    //Spawn Dead Icons
    public Sprite getDeadSprite(int ID, int Projectrion, int TeamID)
    {
        // Three tries: the exact "ID_projection_team" key, then the type's default ID, then the
        // exact ID with the other team. ID 12, projection 3 and team 1 of type 2 try "12_3_1",
        // "9_3_1" and "12_3_2", and return null if all three miss.
        string key = ID + "_" + Projectrion + "_" + TeamID;
        //Find exact icon
        if (DeadSpriteDictionary.ContainsKey(key))
        {
            return DeadSpriteDictionary[key];
        }

        //find type icon
        int Type = BalanceController.Instance.GetUnitType(ID);

        // Types outside 1 to 4 keep IconIndex 0.
        int IconIndex = 0;
        switch (Type)
        {
            case 1:
                IconIndex = 1;
                break;
            case 2:
                IconIndex = 9;
                break;
            case 3:
                IconIndex = 17;
                break;
            case 4:
                IconIndex = 25;
                break;
        }
        key = IconIndex + "_" + Projectrion + "_" + TeamID;
        if (DeadSpriteDictionary.ContainsKey(key))
        {
            return DeadSpriteDictionary[key];
        }
        // Any team other than 1 tries team 1 here.
        if (TeamID == 1)
        {
            key = ID + "_" + Projectrion + "_" + 2;
        }
        else
        {
            key = ID + "_" + Projectrion + "_" + 1;
        }

        if (DeadSpriteDictionary.ContainsKey(key))
        {
            return DeadSpriteDictionary[key];
        }

        return null;
    }

    /// <summary>
    /// Keyed by prefab name; the first prefab with a given name wins.
    /// </summary>
    public void LoadDeadObjects()
    {
        foreach (GameObject obj in DeadTypeList)
        {
            string bname=obj.name;
            if (!TypedDeadDictionary.ContainsKey(bname))
            {
                TypedDeadDictionary.Add(bname, obj);
            }
        }
    }

    /// <summary>
    /// The key is "type.projection": type 2 with projection 3 looks up "2.3", and a missing key
    /// returns null.
    /// </summary>
    public GameObject GetTypedDeadObject(int ID, int Projection)
    {
        int Type = BattleController.Instance.GetUnitType(ID);
        string bname = Type + "." + Projection;
        if (TypedDeadDictionary.ContainsKey(bname))
        {
            return TypedDeadDictionary[bname];
        }
        else
        {
            return null;
        }
    }

    public Vector3 getOffsetForDeadObject(int ID, int Projection)
    {
        string key = ID + "_" + Projection;
        Vector3 result = Vector3.zero;
        int type = 0;
        if (ID > 0 && ID < 9)
        {
            type = 1;
        }
        else if (ID > 8 && ID < 17)
        {
            type = 2;
        }
        else if (ID > 16 && ID < 25)
        {
            type = 3;
        }
        else if (ID > 24)
        {
            type = 4;
        }
        return result;
    }

    //end VFX

}

using System.Collections.Generic;
using UnityEngine;
using Spells;

/// <summary>
/// Controls all spells - from UI to in battle behaviour, cooldown and e.t.c
/// </summary>
public class SpellController : MonoBehaviour {

    public static SpellController Instance;

    public SpellButton[] SpellButtons;
    public GameObject[] SpellPrefabs;

    public int CurrentSpellID;
    public bool SpellChoosen;

    void Awake()
    {
        Instance = this;       
    }
    
    /// <summary>
    /// Start spells manager
    /// </summary>
    void Start()
    {
        // Spells load only when building 5 exists. Otherwise no button is initialized here.
        if (CapitalController.Instance.HasAlreadyBuilded(5))
            LoadSpells();
    }

    /// <summary>
    /// Spell instant range
    /// </summary>
    public void LoadSpells()
    {
        // The number of selected magics must not exceed SpellButtons.Length, because each one
        // takes the next button.
        int ButtonNum = 0;

        foreach (KeyValuePair<int, Magic> magic in Player.Instance.PlayerMagic)
        {
            if (magic.Value.isSelected == true)
            {
                // The prefab must be configured before its button, since SpellButton.Initialize
                // reads SquadTargeted from the prefab.
                InitializeSpell(magic.Value.ID);
                InitializeButton(ButtonNum, magic.Value.ID);
                ButtonNum++;
            }
        }
    }

    /// <summary>
    /// Initializing spell button using selected spells index 
    /// </summary>
    /// <param name="Index"> Selected spells index (Spell1,Spell2,Spell3) </param>
    /// <param name="ID"> ID of spell of spell </param>
    public void InitializeButton(int Index, int ID)
    {       
        SpellButtons[Index].Initialize(ID);
    }

    /// <summary>
    /// Initializing Spell using ID, this function gets balance data about spells upgrades and sets spells parameters
    /// </summary>
    /// <param name="ID"> spells ID </param>
    public void InitializeSpell(int ID)
    {
        MagicUpgrade UpgradeInfo = BalanceController.Instance.GetCurrentMagicUpgrade(ID);
        // This changes the shared prefab, so these values apply to every instance spawned later.
        GameObject SpellPrefab = Instance.SpellPrefabs[UpgradeInfo.magic_id];
        Spells.SpellBehaviour behaviour = SpellPrefab.GetComponent<Spells.SpellBehaviour>();

        // For example, area_radius 30 gives Range 2. A radius of zero or less means the spell
        // targets a squad.
        behaviour.Range = UpgradeInfo.area_radius / 15;
        behaviour.SquadTargeted = behaviour.Range <= 0;

        Debug.Log(UpgradeInfo.area_radius);
        behaviour.Duration = UpgradeInfo.duration;
        behaviour.TriggeringCount = UpgradeInfo.triggering_count;
        behaviour.AssignAditionalStats(UpgradeInfo.bonus);
    }

    public static void Null()
    { }

    /// <summary>
    /// Clean spell buttons - they become gray and deactive
    /// </summary>
    public void CleanUI()
    {
        foreach (SpellButton c in Instance.SpellButtons)
        {
            if (c != null)
            {
                if (c.SpellImage!=null)
                    c.SpellImage.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Spell used spell
    /// </summary>
    /// <param name="ID"> Spell ID </param>
    public void SpellUsed(int ID)
    {
        // Choosing the spell that is already current does nothing.
        if (ID != this.CurrentSpellID)
        {
            Debug.Log("Spell  with ID " + ID + " been used");
            SpellChoosen = true;
            CurrentSpellID = ID;
        }
    }

    /// <summary>
    /// Spell casting by orders button - instance range
    /// </summary>
    public void SpellCasted(int ID, Vector3 pos)
    {
        // Casts are ignored while any UI object is selected. In that case CurrentSpellID and the
        // button counts stay unchanged.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
        {
            this.CurrentSpellID = 0;
            GameObject SpellPrefab = SpellPrefabs[ID];

            SpellPrefab = GameObject.Instantiate(SpellPrefab, pos, Quaternion.identity);
            SpellPrefab.transform.parent = BattleController.Instance.ArmyRoot.transform;
            SpellPrefab.gameObject.SetActive(true);

            SpellPrefab.GetComponent<Spells.SpellBehaviour>().Initialize();

            foreach (SpellButton c in SpellButtons)
            {
                // Every button with this ID spends a charge and its cost.
                if (c.ID == ID)
                {
                    c.SpellBeenUsed();
                }
            }
        }
    }
    /// <summary>
    /// Spell casting by orders button - squad Range
    /// </summary>
    public void SpellCasted(int ID, Squad sq)
    {
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
        {
            this.CurrentSpellID = 0;
            GameObject SpellPrefab = SpellPrefabs[ID];

            // Squad-targeted spells are bound to the squad and shown on its banner. Others are
            // cast as an area at the squad's position.
            if (SpellPrefab.GetComponent<Spells.SpellBehaviour>().SquadTargeted)
            {
                SpellPrefab =  GameObject.Instantiate(SpellPrefab, sq.transform.position, Quaternion.identity);
                SpellPrefab.transform.parent = BattleController.Instance.ArmyRoot.transform;
                SpellPrefab.gameObject.SetActive(true);

                SpellPrefab.GetComponent<Spells.SpellBehaviour>().Initialize(sq);
                sq.Banner.AddNewBuffIndicator(ID);
            }
            else
            {

                SpellPrefab = GameObject.Instantiate(SpellPrefab, sq.transform.position, Quaternion.identity);
                SpellPrefab.transform.parent = BattleController.Instance.ArmyRoot.transform;
                SpellPrefab.gameObject.SetActive(true);
                SpellPrefab.GetComponent<Spells.SpellBehaviour>().Initialize();
            }

            foreach (SpellButton c in SpellButtons)
            {
                if (c.ID == ID)
                {
                    c.SpellBeenUsed();
                }
            }
        }
    }
    /// <summary>
    /// Check if the player has anough amount of spell points
    /// </summary>
    public bool HasAmountOfSpellPoints(int Points)
    {
        if (BattleController.Instance.SpellPoints >= Points)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Substracting amount of spell points by spell using
    /// </summary>
    /// <param name="Amount"> Spell cost </param>
    public void SubstractSpellPoints(int Amount)
    {
        BattleController.Instance.SpellPoints -= Amount;
        // Points never go below zero, even when the cost exceeds them.
        if (BattleController.Instance.SpellPoints < 0)
            BattleController.Instance.SpellPoints = 0;

        UpdateButtons();
    }

    /// <summary>
    /// Getting Spell Points amount
    /// </summary>
    /// <returns> Aviable spell points </returns>
    public int GetSpellPoints()
    {
        return BattleController.Instance.SpellPoints;
    }


    /// <summary>
    /// Applying spell points ( goint up ) 
    /// </summary>
    /// <param name="Amount"> Amount of points to fill </param>
    public void ApplySpellPoint(int Amount)
    {
        BattleController.Instance.SpellPoints += Amount;

        int limit = BattleController.Instance.SpellPointsLimit;
        // Points never exceed SpellPointsLimit.
        if (BattleController.Instance.SpellPoints > limit)
            BattleController.Instance.SpellPoints = limit;

        UpdateButtons();
    }

    private float LastButtonUpdateCall;
    /// <summary>
    /// Update every spell buttons visuals / usage state ( can be used or not )
    /// </summary>
    private void UpdateButtons()
    {
        // Calls within 0.2 s of the last refresh are dropped, so a change may only appear on a
        // later call.
        if (Time.time-LastButtonUpdateCall<0.2f)
        return;

       int SpellPoints = BattleController.Instance.SpellPoints;

        foreach (SpellButton c in SpellButtons)
        {
            if (c != null)
            {
                c.UpdateButtonUI(SpellPoints);
            }
        }

        LastButtonUpdateCall = Time.time;
    }

    private bool UpdateBeenMade;

}

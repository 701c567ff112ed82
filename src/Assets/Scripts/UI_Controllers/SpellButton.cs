/*
 * Drives one spell button. Initialize looks up the current upgrade for the spell, spawns its icon
 * under the button, and gives that icon its own material copy so shader values change per button.
 * ButtonPressed checks readiness and spell points, then passes the spell to BattleInterface for
 * targeting. After the cast lands, SpellBeenUsed spends a charge and the cost. UpdateButtonUI
 * keeps the fill shader and the ready animation in step with the current spell points, and shares
 * the Filled and DontUpdate flags with the other methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spells;

public class SpellButton : MonoBehaviour
{
    /// <summary>
    /// Generic Spell Data
    /// </summary>
    public int ID;
    /// <summary>
    /// Remaining charges shown in CounterText; once this reaches zero, UpdateButtonUI greys the
    /// button for good.
    /// </summary>
    public int AviableCount;
    public int Cost;
    public float Cooldown;
    public bool ReadyToUse = true;
    public bool SquadTargeted;

    /// <summary>
    /// MAgic UI Visuals
    /// </summary>
    [Space(10)]
    public Image SpellImage;
    public Text CounterText;
    public GameObject CounterObject;
    public GameObject LockImage;
    public Image CooldownImage;
    /// <summary>
    /// Remembers that the ready animation already played, so it plays once each time the points
    /// rise past Cost.
    /// </summary>
    public bool Filled;
    public Animator ButtonAnimator;


    /// <summary>
    /// Set when charges run out; after that UpdateButtonUI returns at once and the grey state
    /// stays.
    /// </summary>
    private bool DontUpdate = false;
    
    /// <summary>
    /// Initialization of UI for spell buttons, you do not need to init contollers or scripts here
    /// </summary>
    /// <param name="id"> </param>
    public void Initialize(int id)
    {
        // Without building 5 every button is locked; an id of 0 or less also means an empty slot
        // and locks the button.
        if (CapitalController.Instance.GetBuilding(5)!=null)
        {
            if (id > 0)
            {
                MagicUpgrade UpgradeInfo = BalanceController.Instance.GetCurrentMagicUpgrade(id);
                
                // ID is taken from the upgrade's magic_id and serves as the index into
                // SpellPrefabs below.
                ID = UpgradeInfo.magic_id;
                GameObject SpellImg = BattleStorage.Instance.GetSpellIconPrefab(UpgradeInfo.magic_id);

                SpellImg = Instantiate(SpellImg, Vector3.zero,Quaternion.Euler(new Vector3(60, 0, 0)));
                SpellImg.transform.SetParent(transform);
                SpellImg.transform.localPosition = Vector3.zero;
                SpellImg.transform.localScale = Vector3.one;

                // As first sibling the icon is drawn behind the button's other children, such as
                // the counter and the lock.
                SpellImg.transform.SetAsFirstSibling();
                SpellImage = SpellImg.transform.GetChild(0).GetComponent<Image>();
                // The copy keeps _Fill and _HighlightValue changes on this button from reaching
                // other users of the shared material.
                Material SpellMaterial = new Material(SpellImage.material);
             
                SpellImage.material = new Material(SpellMaterial);
                SpellImage.material.SetFloat("_Fill", 0);
                CounterText.text = string.Empty + AviableCount;
                Cost = UpgradeInfo.activation_cost;

                Cooldown = 0;
                CounterObject.gameObject.SetActive(true);

                LockImage.SetActive(false);
                // The prefab's flag is set by SpellController.InitializeSpell, which LoadSpells
                // calls before this method.
                SquadTargeted = SpellController.Instance.SpellPrefabs[ID].GetComponent<Spells.SpellBehaviour>().SquadTargeted;
                UpdateButtonUI(BattleController.Instance.SpellPoints);

                Debug.Log("Initializing spell, ID: " + id + " , SpellID: " + ID + ", Squad Targeted: " + SquadTargeted);
            }
            else
                ShowLock();
        }
        else
            ShowLock();
    }

    public void ShowLock()
    {
        CounterObject.SetActive(false); 
        // The lock greys the button's own Image, and ReadyToUse false makes ButtonPressed ignore
        // presses.
        GetComponent<Image>().material = Storage.Instance.grayMaterial;
        LockImage.SetActive(true);
        ReadyToUse = false;
    }

    /// <summary>
    /// Pressing on button
    /// </summary>
    public void ButtonPressed()
    {
        // Presses are ignored while the button is locked or empty, or while another target is
        // being picked.
        if (!ReadyToUse || ID == 0|| BattleInterface.Instance.SetTargetMode)
            return;

        if (!SpellController.Instance.HasAmountOfSpellPoints(Cost))
        {
            Debug.Log("Not enough spell points for this Order: " + this.name);
            return;
        }

        // Stops every button's animation and clears the highlight of the spell selected before, so
        // at most one stays highlighted.
        foreach (SpellButton sb in SpellController.Instance.SpellButtons)
        {
            sb.ButtonAnimator.Play("Empty", 0, 0);
            if (BattleInterface.Instance.GetSelectedSpellID() > 0)
                if (sb.ID == BattleInterface.Instance.GetSelectedSpellID())                    
                        sb.Reset();            
        }

        LogController.Log("Spell Button Pressed: " + this.name, LogController.LogType.Info);

        // With no charges left the press only does the resets above; highlight 2 marks the
        // selection until Reset or SpellBeenUsed sets it back to 1.
        if (AviableCount > 0)
        {
            BattleInterface.Instance.SpellUsed(ID,SquadTargeted);
            SpellImage.material.SetFloat("_HighlightValue", 2);
        }
        
    }
    /// <summary>
    /// Processing function when spell happened on map
    /// </summary>
    public void SpellBeenUsed()
    {
        AviableCount--; 
        // This also calls UpdateButtons, which skips calls made within 0.2 s; the direct
        // UpdateButtonUI at the end refreshes this button even then.
        SpellController.Instance.SubstractSpellPoints(Cost);
        BattleInterface.Instance.ResetSelectedSpellID();
        SpellImage.material.SetFloat("_HighlightValue", 1); // Old Highlight

        // Replays the ready animation on every button whose cost the remaining points still cover.
        foreach (SpellButton b in SpellController.Instance.SpellButtons)
        {
            if (BattleController.Instance.SpellPoints >= b.Cost)
                b.ButtonAnimator.Play("SpellButton_ReadyAnim", 0, 0);
        }

        UpdateButtonUI(BattleController.Instance.SpellPoints);
    }


    /// <summary>
    /// Cooldown
    /// </summary>
    private IEnumerator CooldownRoutine(float CoolTime)
    {
        // Counts down from Cooldown in 0.1 s steps with fill = remaining / Cooldown, e.g. Cooldown
        // 1 gives 1.0, 0.9 and so on down to 0, then SetReady.
        CooldownImage.fillAmount = 1;
        CoolTime = Cooldown;


        while (CoolTime > 0f)
        {           
            CooldownImage.fillAmount = CoolTime / Cooldown;
            CoolTime -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        CooldownImage.fillAmount = 0;
        SetReady();
    }


    public void Reset()
    {
        SpellImage.material.SetFloat("_HighlightValue", 1);
    }

    private void SetReady()
    {
        SpellImage.material.SetFloat("_AllGrey", 0);
        ReadyToUse = true;
    }


   /// <summary>
   /// Update aviabilty for using spell button /
   /// </summary>
   /// <param name="SpellPoints"></param>
    public void UpdateButtonUI(int SpellPoints)   
    {
        // Locked buttons never get a SpellImage, so they skip all updates.
        if (SpellImage == null) 
            return;

        if (DontUpdate)
            return;

        CounterText.text = string.Empty + AviableCount;

        if (AviableCount <= 0)
        {       
            SpellImage.color = Color.grey;            
            SpellImage.material.SetFloat("_Fill", 0);
            ButtonAnimator.Play("Empty", 0, 0);
            DontUpdate = true;
            return;
        }

        // Partial progress, e.g. 30 points at cost 60 gives 0.5 - 0.15 = 0.35; once the points
        // cover the cost, the fill is set to 1 below.
        float Fill = (float)SpellPoints / (float)Cost;
        Fill = Fill - 0.15f;

        SpellImage.material.SetFloat("_Fill", Fill);

        // ReadyToUse is only raised here and never lowered when points drop; ButtonPressed checks
        // points on its own.
        if (SpellPoints >= Cost)
        {
            if (AviableCount > 0)            
                ReadyToUse = true;            

            // The selected spell keeps its highlight, so it is not reset while chosen.
            if (ID != BattleInterface.Instance.GetSelectedSpellID())
            {
                if (!Filled)
                {
                    ButtonAnimator.Play("SpellButton_ReadyAnim", 0, 0);
                    Filled = true;
                }
                SpellImage.material.SetFloat("_Fill", 1);
                SpellImage.material.SetFloat("_HighlightValue", 1); 
            }
        }
        else if (Filled)
        {
            ButtonAnimator.Play("Empty", 0, 0);
            Filled = false;
        }
    }
}

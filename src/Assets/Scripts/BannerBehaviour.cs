/*
 * Drives a squad banner that follows its carrying hero, shows the alive unit count and an HP bar,
 * lays out buff icons and plays reward star animations. SetNewCarrier must run before Ini, because
 * Ini places the banner at the carrier's position. FixedUpdate then eases the banner toward the
 * carrier, and once the carrier is null it fades the banner out instead. UpdateStats stores
 * current HP for the half-second UpdateIndicator refresh and hides the banner when no units
 * remain. Buff icons live in BuffsList and are re-centred by UpdateBuffsSpacing after each add or
 * removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BannerBehaviour : MonoBehaviour
{

    public float Speed;
    public float FlyDuration;
    private Transform carrier;
    private Vector3 TargetPoint;

    public SpriteRenderer BannerRenderer;
    private Material BannerMaterial;
    public MeshRenderer CounterMesh;
    public MeshRenderer HpBar;
    public TextMesh CounterText;

    private Material HpInstanceMaterial;

    int UnitCount;

    public GameObject RewardObject;
    public GameObject[] Stars;
    SpriteRenderer RewardRenderer;

    float SquadTotalHP;
    float SquadCurrentHP;
    public int RewardAmount;

    Vector3 StartPos;
    float Timer;

    Vector3 BannerPos;

    public GameObject HP_Holder;
    public GameObject ButtonHolder;
    public SpriteRenderer SpellImage;

    public GameObject BuffsHolder;
    public GameObject BuffObject;

    public List<BuffBehaviour> BuffsList;

    public Animator animator;

    public GameObject targetTrigger;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
    // Use this for initialization
    void Start()
    {
        HP_Holder.SetActive(true);
        ButtonHolder.SetActive(false);

        CounterMesh.sortingLayerName = "Units";
        CounterMesh.sortingOrder = 200;
        HpBar.sortingLayerName = "Units";
        HpBar.sortingOrder = 200;


        // Each banner gets its own material copy, so one squad's slider value does not change
        // other banners that share the asset.
        HpInstanceMaterial = new Material(HpBar.material);
        HpBar.material = HpInstanceMaterial;

        // The HP bar first refreshes after 5 seconds, then every half second.
        InvokeRepeating("UpdateIndicator", 5f, 0.5f);
    }
    #region BuffZone

    public void SwitchToButtonMode(int ID)
    {
        ButtonHolder.SetActive(true);
        BuffsHolder.SetActive(false);
        SpellImage.sprite = BattleStorage.Instance.GetSpellIcon(ID);
    }

    public void AddNewBuffIndicator(int ID)
    {
        MagicUpgrade BuffMagic = BalanceController.Instance.GetCurrentMagicUpgrade(ID);
        GameObject BuffObj = Instantiate(BuffObject, Vector3.zero, Quaternion.identity);
        // The icon is picked directly by spell ID from SpellIcons, so the ID must be a valid index
        // there.
        Sprite BuffSprite = BattleStorage.Instance.SpellIcons[ID];
        BuffObj.SetActive(true);
        BuffObj.transform.SetParent(BuffsHolder.transform);
        BuffObj.transform.rotation = BattleInterface.Instance.IsoRotation;

        BuffObj.GetComponent<BuffBehaviour>().Initialize(10f, BuffSprite, this);

        BuffsList.Add(BuffObj.GetComponent<BuffBehaviour>());

        UpdateBuffsSpacing();
    }

    public void RemoveBuff(int ID)
    {
        // If several buffs share the ID, the last matching one in the list is removed.
        BuffBehaviour FindedBuff = null;

        foreach (BuffBehaviour buff in BuffsList)
        {
            if (buff.ID == ID)
            {
                FindedBuff = buff;
            }
        }

        if (FindedBuff != null)
        {
            BuffsList.Remove(FindedBuff);
            UpdateBuffsSpacing();
        }
    }

    public void RemoveBuff(BuffBehaviour buff)
    {
        BuffsList.Remove(buff);
        UpdateBuffsSpacing();
    }

    public void UpdateBuffsSpacing()
    {
        float OffsetOnEven = 0;

        int Size = BuffsList.Count;
        int Start = 0;

        // Icons sit 0.9 apart, centred on zero: 3 buffs give -0.9, 0 and 0.9. An even count shifts
        // them by half a step, so 2 buffs give -0.45 and 0.45, and 4 give -1.35 through 1.35.
        if (Size % 2 == 0)
        {
            Start -= Size / 2;
            OffsetOnEven += 0.45f;
        }
        else
        {
            Start -= (Size - 1) / 2;
        }

        for (int i = 0; i < BuffsList.Count; i++)
        {
            float Offset = (0.9f * Start) + (i * 0.9f);
            Offset += OffsetOnEven;
            BuffsList[i].gameObject.transform.localPosition = new Vector3(Offset, 0, 0);
        }
    }



    public void SwitchToSetTargetMode()
    {
    }

    public void SwitchToBannerMode()
    {
        ButtonHolder.SetActive(false);
        BuffsHolder.SetActive(true);
    }
    #endregion

    public void ButtonPressed()
    {
    }

    public void Deactivate()
    {
        DeactivateBuffs();
        gameObject.SetActive(false);
    }

    public void DeactivateBuffs()
    {
    }

    public void Ini(int unitCount, int SquadId, int TeamId, float HPperUnit, int Reward)
    {
        // Team 1 uses the blue banner set and every other team uses red; SquadId indexes into the
        // chosen set.
        if (TeamId == 1)
        {
            BannerRenderer.sprite = BattleStorage.Instance.BannersBlue[SquadId];
        }
        else
        {
            BannerRenderer.sprite = BattleStorage.Instance.BannersRed[SquadId];
        }

        BannerRenderer.sortingLayerName = "Units";
        BannerRenderer.sortingOrder = 100;

        transform.parent = BattleController.Instance.ArmyRoot.transform;
        // Requires the carrier to have been set by SetNewCarrier first.
        transform.position = carrier.position;

        UnitCount = unitCount;
        // E.g. 10 units at 25 HP each give a total of 250, the denominator of the HP bar.
        SquadTotalHP = UnitCount * HPperUnit;

        UpdateStats(unitCount, SquadTotalHP);

        if (Reward != 0)
            InitializeReward(Reward);
        else
         if (RewardObject.activeInHierarchy)
            RewardObject.SetActive(false);
    }

    public void SetNewCarrier(HeroAI hero)
    {
        carrier = hero.transform;

        // Restarting the lerp from the current position makes the banner glide to the new hero
        // instead of jumping there.
        StartPos = transform.position;
        Timer = 0;
    }

    public void UpdateIndicator()
    {
        // E.g. 150 of 250 HP sets the slider to 0.6.
        float HP = SquadCurrentHP / SquadTotalHP;
        HpBar.material.SetFloat("_Slider", HP);
    }

    public void UpdateStats(int AliveUnitCount, float SquadHP)
    {
        SquadCurrentHP = SquadHP;
        CounterText.text = string.Empty + AliveUnitCount;


        if (AliveUnitCount <= 0)
        {
            Deactivate();
        }
    }

    public void InitializeReward(int Reward)
    {
        RewardObject.SetActive(true);

        int Star = BattleInterface.Instance.GetRewardType(Reward);

        RewardAmount = Reward;
        // Shows the first Star of the three stars, e.g. Star 2 shows stars 0 and 1 only.
        for (int j = 0; j < 3; j++)
        {
            if (j < Star)
            {
                Stars[j].SetActive(true);
            }
            else
            {
                Stars[j].SetActive(false);
            }
        }
    }

    public void DisableReward()
    {
        int Star = BattleInterface.Instance.GetRewardType(RewardAmount);

        int Index = Star - 1;

        bool TriggeredOnce = false;

        // Stars go out from the highest down. The first plays at once with the whole RewardAmount,
        // and each later one starts 0.4 s after the previous with reward 0. With 3 stars: star 2
        // now, star 1 at 0.4 s and star 0 at 0.8 s.
        for (int j = Index; j >= 0; j--)
        {
            if (!TriggeredOnce)
            {
                TriggeredOnce = true;
                PlayRewardAnimation(Stars[j].transform.position, RewardAmount);
                Stars[j].SetActive(false);
            }
            else
            {
                StartCoroutine(PlayRewardAnimationDelayed(j, (Index - j) * 0.4f, Stars[j].transform.position, 0));
            }
        }
    }

    private IEnumerator PlayRewardAnimationDelayed(int StarIndex, float Delay, Vector3 pos, int Reward)
    {
        yield return new WaitForSeconds(Delay);
        PlayRewardAnimation(pos, Reward);
        Stars[StarIndex].SetActive(false);
    }

    public void PlayRewardAnimation(Vector3 pos, int Reward)
    {
        BattleInterface.Instance.PlayRewardAnimation(pos, Reward);
    }




    void FixedUpdate()
    {

        if (carrier != null)
        {
            TargetPoint = carrier.position;
            if (Vector3.Distance(transform.position, TargetPoint) > 0.1f)
            {
                // Timer is the lerp fraction and grows by Speed per second, so Speed 2 reaches the
                // carrier in about half a second; Lerp clamps fractions above 1.
                Timer += Time.deltaTime * Speed;
                float percent = Timer / 1f;

                transform.position = Vector3.Lerp(StartPos, TargetPoint, percent);
            }
            else
            {
                // Within 0.1 units the banner snaps onto the carrier.
                transform.position = TargetPoint;
            }
        }
        else
        {
            BannerRenderer.material.SetFloat("_Slider", 0);

            // Without a carrier the fade value drops by 2 per second, so it goes from 1 to 0 in
            // half a second and is then held at 0.
            float BannerFade = BannerRenderer.material.GetFloat("_Fade");
            BannerFade -= Time.deltaTime * 2f;
            BannerFade = Mathf.Clamp(BannerFade, 0, 1);

            BannerRenderer.material.SetFloat("_Fade", BannerFade);
        }
    }
}

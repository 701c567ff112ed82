// The battle scene as its scene file would hold it; the main scene's content (StaticContent's root) stays alive beside it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class BattleScene
    {
        static readonly Type[][] Objects =
        {
            new[] { typeof(BattleController) },
            new[] { typeof(BattleInterface) },
            new[] { typeof(BattleMap) },
            new[] { typeof(BattleStorage) },
            new[] { typeof(ArmyController) },
            new[] { typeof(PlayerZone) },
            new[] { typeof(SpellController) },
            new[] { typeof(BattleSoundManager) },
            new[] { typeof(MainCamera), typeof(Camera), typeof(BattleZoom) },
            new[] { typeof(EditDefenceController) },
            new[] { typeof(DefenceReinforcementPanel) },
            new[] { typeof(UnitPanel) },
            new[] { typeof(ReinforcementModeButton) },
            new[] { typeof(OffScreenController) },
            new[] { typeof(BuildingTutorial) },
            new[] { typeof(UnityEngine.EventSystems.EventSystem) },
        };

        // Arrays the scripts index: banner sprites by squad type (1..4), three reward stars, three spell buttons.
        static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
        {
            { "BattleStorage.BannersBlue", 5 },
            { "BattleStorage.BannersRed", 5 },
            { "BannerBehaviour.Stars", 3 },
            { "BattleInterface.RewardAnimations", 3 },
            { "SpellController.SpellButtons", 3 },
            { "Artillery.ShredsFX", 3 },
        };

        // The components of the objects of fields and game classes; none: a reference the game sets at run time (a squad, a unit).
        static readonly Dictionary<string, Type[]> Holds = new Dictionary<string, Type[]>
        {
            { "BattleInterface.SquadRectPrefab", new[] { typeof(SpriteRenderer), typeof(SquadRectComponent) } },
            { "BattleInterface.PlacementImage", new[] { typeof(SpriteRenderer), typeof(BoxCollider) } },
            { "BattleInterface.StartButton", new[] { typeof(Image) } },
            { "EditDefenceController.SaveButton", new[] { typeof(Image) } },
            { "BattleMap.GenerationPointPrefab", new[] { typeof(GenerationPoint) } },
            { "BattleMap.EnviromentPrefab", new[] { typeof(SpriteRenderer) } },
            { "BattleMap.AreaPrefab", new[] { typeof(SpriteRenderer) } },
            { "OffScreenController.IndicatorPrefab", new[] { typeof(Image) } },
            { "Fog", new[] { typeof(MeshRenderer) } },
            { "BannerBehaviour", new[] { typeof(Animator) } },
            { "BattleController.TestUnit", new Type[0] },
            { "SquadRectComponent.SquadReference", new Type[0] },
            { "Squad.EnemySquad", new Type[0] },
            { "Squad.SquadTarget", new Type[0] },
            { "HeroAI.MySquad", new Type[0] },
            { "HeroAI.TargetSquad", new Type[0] },
            { "HeroAI.EnemyTarget", new Type[0] },
            { "HeroAI.ShootedByHero", new Type[0] },
        };

        const int HexTypes = 13;
        const int UnitTypes = 4;
        const int Projections = 5;

        public static void Build()
        {
            GameObject root = new GameObject("Battle");
            foreach (Type[] types in Objects)
                Child(root, types[0].Name, types);
            GameObject holder = SceneWiring.PrefabHolder(root);

            BattleController battle = root.GetComponentInChildren<BattleController>();
            battle.Range = 3f;
            battle.Strenght = 0.3f;
            // The fog scales its own container.
            battle.fog = Child(Child(root, "FogContainer"), "Fog", typeof(Fog)).GetComponent<Fog>();
            // A squad: its units gather under a banner.
            battle.SquadPrefab = Child(holder, "Squad", typeof(Squad));
            battle.SquadPrefab.GetComponent<Squad>().UseBanner = true;
            // Per unit type (1..4): a unit that follows the shared animation clock, and one animated by itself in 5 projections.
            battle.FastSoldierList = new List<GameObject>();
            battle.CompleteSoldierList = new List<GameObject>();
            for (int type = 1; type <= UnitTypes; type++)
            {
                GameObject fast = Child(holder, "Soldier" + type, typeof(HeroAI));
                HeroAI hero = fast.GetComponent<HeroAI>();
                hero.Character = Character(fast, "Character", type, 1);
                battle.FastSoldierList.Add(fast);

                GameObject complete = Child(holder, "Unit" + type, typeof(HeroAI), typeof(AnimCollection));
                AnimCollection collection = complete.GetComponent<AnimCollection>();
                collection.AnimationList = new AnimCharacter[Projections];
                for (int p = 1; p <= Projections; p++)
                {
                    collection.AnimationList[p - 1] = Character(complete, p.ToString(), type, p);
                    collection.AnimationList[p - 1].gameObject.AddComponent<SkeletonAnimation>();
                }
                complete.GetComponent<HeroAI>().Character = collection.AnimationList[0];
                battle.CompleteSoldierList.Add(complete);
            }

            // A fallen unit leaves a body, by unit type and projection ("type.projection").
            BattleStorage storage = root.GetComponentInChildren<BattleStorage>();
            for (int type = 1; type <= UnitTypes; type++)
                for (int p = 1; p <= Projections; p++)
                    storage.DeadTypeList.Add(Child(holder, type + "." + p, typeof(SpriteRenderer)));

            // The spells, by magic id (1 Fireball: the artillery strike, 2 Healing); the plague has no magic of its own here.
            root.GetComponentInChildren<SpellController>().SpellPrefabs = new[]
            {
                Child(holder, "Plague", typeof(Spells.Plague)), Child(holder, "Artillery", typeof(Spells.Artillery)), Child(holder, "Heal", typeof(Spells.Heal)),
            };
            // A spell button's icon, by magic id: its image is its first child.
            storage.SpellIconPrefabs = new List<GameObject>();
            for (int magic = 1; magic <= 2; magic++)
            {
                GameObject icon = Child(holder, "SpellIcon" + magic);
                Child(icon, "Image", typeof(Image));
                storage.SpellIconPrefabs.Add(icon);
            }

            // The battle map's hexes, named by their type.
            BattleMap map = root.GetComponentInChildren<BattleMap>();
            for (int i = 0; i < HexTypes; i++)
                map.HexesList.Add(Child(holder, (i + 1).ToString(), typeof(SpriteRenderer)));

            UnitPanel panel = root.GetComponentInChildren<UnitPanel>();
            panel.CardPrefab = Child(holder, "UnitCard", typeof(UnitPanelCard)).GetComponent<UnitPanelCard>();

            Camera camera = root.GetComponentInChildren<MainCamera>().GetComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            BattleInterface ui = root.GetComponentInChildren<BattleInterface>();
            ui.BattleCamera = camera;

            SceneWiring.Wire(root, Sizes, Holds);

            // The placement mark's first child points where new squads face.
            Child(ui.PlacementImage, "Forward").transform.localPosition = Vector3.forward;
            // Each spell button casts its spell once a battle.
            foreach (SpellButton button in root.GetComponentInChildren<SpellController>().SpellButtons)
                button.AviableCount = 1;
        }

        static AnimCharacter Character(GameObject unit, string name, int type, int projection)
        {
            AnimCharacter character = Child(unit, name, typeof(AnimCharacter)).GetComponent<AnimCharacter>();
            character.UnitType = type;
            character.Projection = projection;
            return character;
        }

        static GameObject Child(GameObject parent, string name, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}

// The battle scene as its scene file would hold it; the main scene's content (StaticContent's root) stays alive beside it.
using System;
using System.Collections.Generic;
using UnityEngine;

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
            new[] { typeof(MainCamera), typeof(Camera) },
            new[] { typeof(EditDefenceController) },
            new[] { typeof(DefenceReinforcementPanel) },
            new[] { typeof(UnitPanel) },
            new[] { typeof(ReinforcementModeButton) },
            new[] { typeof(OffScreenController) },
            new[] { typeof(BuildingTutorial) },
        };

        static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>();
        static readonly Dictionary<string, Type[]> Holds = new Dictionary<string, Type[]>
        {
            { "BattleInterface.SquadRectPrefab", new[] { typeof(SpriteRenderer) } },
        };

        public static void Build()
        {
            GameObject root = new GameObject("Battle");
            foreach (Type[] types in Objects)
            {
                GameObject go = new GameObject(types[0].Name, types);
                go.transform.SetParent(root.transform, false);
            }
            SceneWiring.Wire(root, Sizes, Holds);
        }
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The magic through the program as the start joins it: spells learned for magic dust, selected and deselected,
    // offered in battle where the player has the building they need (5).
    public class MagicTests : ProgramRun
    {
        [Fact]
        public void SpellsLearnedSelectedAndOfferedInBattle()
        {
            // City 1's capture reward brings 10 magic dust.
            server = Host.Program.Start(data, s => s.Static["rewards"].AsArray().First(r => (int)r["id"] == 1)["magic_point"] = 10);
            ToCapital();
            Build(5);
            int updates = 0, selections = 0;
            ServerController.OnMagicUpdate += () => updates++;
            ServerController.OnMagicSelect += () => selections++;
            ServerController sc = ServerController.Instance;
            // Waits until none of the four commands is still pending. A refused command changes no
            // state, so there is nothing else to poll for.
            bool Idle() => sc.IsCommandReady("magic_upgrade") && sc.IsCommandReady("magic_select") && sc.IsCommandReady("magic_deselect") && sc.IsCommandReady("unit_hospital_restoredata");

            // No magic dust yet: the fireball's learning is refused.
            sc.MagicUpgrade(1);
            // The refusal leaves no magic and raises no OnMagicUpdate, so the counts stay at zero.
            Assert.True(PlayerLoop.RunUntil(Idle, 10f));
            Assert.Empty(Player.Instance.PlayerMagic);
            Assert.Equal(0, updates);

            // City 1 captured: 10 dust; both spells learned for 5 each, both selected, the healing deselected.
            Interface.Instance.ToWorldMap();
            EnterCapture(1);
            WinBattle();
            Assert.Equal(10, Player.MagicDust);
            foreach (int spell in new[] { 1, 2 })
            {
                sc.MagicUpgrade(spell);
                Assert.True(PlayerLoop.RunUntil(() => Player.Instance.PlayerMagic.Values.Any(m => m.MagicID == spell && m.Level == 1), 10f));
            }
            // 10 dust less 5 per spell for two spells leaves 0. OnMagicUpdate fires once per spell
            // learned.
            Assert.Equal((0, 2), (Player.MagicDust, updates));
            Magic fireball = Player.Instance.PlayerMagic.Values.Single(m => m.MagicID == 1), healing = Player.Instance.PlayerMagic.Values.Single(m => m.MagicID == 2);
            sc.MagicSelect(fireball.ID);
            Assert.True(PlayerLoop.RunUntil(() => selections == 1, 10f));
            sc.MagicSelect(healing.ID);
            Assert.True(PlayerLoop.RunUntil(() => selections == 2, 10f));
            // Deselecting raises OnMagicSelect too, so the count reaches 3.
            sc.MagicDeselect(healing.ID);
            Assert.True(PlayerLoop.RunUntil(() => selections == 3, 10f));
            Assert.Equal(new[] { true, false }, new[] { 1, 2 }.Select(id => Player.Instance.PlayerMagic.Values.Single(m => m.MagicID == id).isSelected));

            // The army healed, city 2's battle: the fireball alone on the spell buttons.
            sc.HospitalHeal(string.Join(",", OnlineBuffer.Instance.hospitalController.WoundedUnits.Keys));
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.hospitalController.WoundedUnits.Count == 0, 10f));
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            EnterCapture(2);
            // One frame lets the battle interface fill its spell buttons.
            PlayerLoop.RunFrame();
            // Three slots: only the selected fireball's id fills one, and the empty ones read 0.
            Assert.Equal(new[] { 1, 0, 0 }, SpellController.Instance.SpellButtons.Select(b => b.ID));
        }
    }
}

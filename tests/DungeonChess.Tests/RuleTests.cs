/*
 * Checks battle rules and one item view: the text of a negative stone stat, states that react to a
 * deadly hit, to a kill and to a dodge, and the range shown when a monster is tapped. The battle
 * tests open a fight with Game.Battle and work with the heroes it returns. xUnit builds a new
 * instance for each test and disposes it afterwards, so Dispose ends the battle after every test.
 * Put builds a State from its StateConfig key with a source and a carrier, and adds it to the
 * carrier.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class RuleTests : System.IDisposable
    {
        public void Dispose()
        {
            Game.EndBattle();
        }

        private static State Put(string key, ICharacter source, ICharacter carrier)
        {
            var state = new State(ConfigDataBase.GetData<StateConfig>(key), source, carrier, false);
            // The state is returned so a test can call its hooks directly, as the dodge test does.
            carrier.StatesContainer.AddState(state);
            return state;
        }

        [Fact]
        public void ANegativeStoneStatShowsOneMinus()
        {
            Game.Ready();
            var stone = Item.Creat(ConfigDataBase.GetData<ItemConfig>("维生素A1"));
            // A def of -3 must read 护甲-3, with a single minus sign and no second sign placed in
            // front of the negative value.
            stone.property[GameProperty.def] = -3;
            var view = SuperResource.GetInstance("ItemGoWithInfrom").GetComponent<ItemGoWithInfrom>();
            view.Init(stone, false);
            Assert.Contains("护甲-3", view.desTxt.text);
            Assert.DoesNotContain("--", view.desTxt.text);
        }

        [Fact]
        public void ADesperateStateSavesItsCarrierOnce()
        {
            var heros = Game.Battle("圣骑士", "游侠");
            var carrier = heros[0];
            var giver = heros[1];
            Put("濒死", giver, carrier);
            float giverHp = giver.GetProperty(GameProperty.nhp);
            // A drop to -10000 would kill the carrier, but the state refills nhp to full hp
            // instead and takes nothing from the giver's hp.
            carrier.SetProperty(GameProperty.nhp, -10000);
            Assert.False(carrier.Dead);
            Assert.Equal(carrier.GetProperty(GameProperty.hp), carrier.GetProperty(GameProperty.nhp));
            Assert.Equal(giverHp, giver.GetProperty(GameProperty.nhp));
            // The same drop a second time kills, so the state saves its carrier only once.
            carrier.SetProperty(GameProperty.nhp, -10000);
            Assert.True(carrier.Dead);
        }

        [Fact]
        public void AKillGivesTheKillersStatesToTheKiller()
        {
            var heros = Game.Battle("圣骑士", "游侠");
            var killer = heros[0];
            Put("嗜杀", heros[1], killer);
            var victim = Monster.AllMonster.First();
            // Posts the Die message directly with no listener required; the killer's 嗜杀 state must
            // add one 坚韧 whose target is the killer.
            MessengerCenter<DeadReason>.Post(MSG_Charcter.Die, new DeadReason { who = victim, killer = killer }, MessengerMode.DONT_REQUIRE_LISTENER);
            var gained = killer.StatesContainer.Single(s => s.config.key == "坚韧");
            Assert.Same(killer, gained.target);
        }

        [Fact]
        public void ADodgeResetsTheDodgeBonusThatHitsBuildUp()
        {
            var heros = Game.Battle("圣骑士");
            var hero = heros[0];
            var state = Put("灵巧", hero, hero);
            var source = Monster.AllMonster.First();
            state.DamagePipeTarget(new Damage { damage = 10, source = source, target = hero });
            state.DamagePipeTarget(new Damage { damage = 10, source = source, target = hero });
            // Two hits leave a dodge bonus of 0.2, compared to three decimal places.
            Assert.Equal(0.2f, state.property[GameProperty.dodge], 3);
            // A dodged hit with no damage resets the built-up bonus to 0.
            state.DamagePipeTarget(new Damage { damage = 0, dodge = true, source = source, target = hero });
            Assert.Equal(0f, state.property[GameProperty.dodge]);
        }

        [Fact]
        public void TappingAShownMonsterShowsItsRange()
        {
            Game.Battle("圣骑士");
            Game.HeroTurn();
            var monster = Monster.AllMonster.First();
            // The monster's grid is set to Show so that a tap on its position counts; the tap must
            // then activate spread on its own CarryMasker child.
            monster.BlowGrid.Mode = Grid_Mode.Show;
            Game.Tap(monster.transform.position);
            var masker = monster.GetComponentsInChildren<CarryMasker>().Single(c => c.gameObject.name.StartsWith("CarryMasker"));
            Assert.True(masker.spread.activeSelf);
        }
    }
}

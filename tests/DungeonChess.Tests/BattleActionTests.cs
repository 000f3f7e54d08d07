/*
 * Battle-action tests: each one opens a battle through Game.Battle and takes the hero whose turn
 * it is from Game.HeroTurn. It then fixes the numbers it relies on with SetProperty, such as zero
 * dodge, 200 action points or lowered health, and acts through skill use, presses or taps.
 * Engine.Frame or Engine.Frames advance the game before the asserts, so effects that play out over
 * time (shots in flight, beams, camera moves, dialog queues) are checked only after enough frames.
 * xUnit builds a new instance for each test and calls Dispose after it, so each test's battle is
 * ended before the next one runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class BattleActionTests : System.IDisposable
    {
        // A battle a test opens ends with it.
        public void Dispose()
        {
            Game.EndBattle();
        }

        // A monster moved next to the hero, as the battle would bring it there.
        private static Monster Beside(Hero hero)
        {
            // Takes the first monster in AllMonster's order, wherever it stands.
            var monster = Monster.AllMonster.First();
            // Of the cells GetDistance(1, 1) returns around the hero's grid, the first one that is
            // empty and holds no unit is used; First throws if there is no such cell.
            var grid = hero.BlowGrid.GetDistance(1, 1).First(g => g.IsEmpty && g.onto == null);
            monster.BlowGrid = grid;
            monster.RecoveryPostion();
            return monster;
        }

        [Fact]
        public void AMeleeSkillHurtsTheTargetAndPaysItsCost()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            var monster = Beside(hero);
            // no dodge, so the swing lands
            monster.SetProperty(GameProperty.dodge, 0, false);
            // Health is read after dodge is zeroed and before the swing, so the later comparison
            // measures only this hit.
            float hp = monster.GetProperty(GameProperty.nhp);
            hero.SetProperty(GameProperty.nap, 200);
            // The action points are read back after SetProperty instead of being taken as 200, so
            // the cost check holds however SetProperty applies the value.
            float ap = hero.GetProperty(GameProperty.nap);
            var slash = hero.ActiveSkills.First(s => s.SkillName == "斩击");
            slash.Use(monster);
            // The cost and Acted are checked right after Use, before any frame runs; the health
            // drop is checked only after 60 frames, once the swing has had time to land.
            Assert.Equal(ap - 100, hero.GetProperty(GameProperty.nap));
            Assert.True(hero.Acted);
            Engine.Frames(60);
            Assert.True(monster.GetProperty(GameProperty.nhp) < hp);
        }

        // The ranger's turn: a ranged skill used on the nearest monster, shown and unable to dodge.
        // Returns the monster's health before the shot.
        private static float RangedShot(string skill, out Monster monster)
        {
            Game.Battle("游侠");
            var hero = Game.HeroTurn();
            // Picks the monster nearest the hero by MapGrid.Distance; OrderBy is stable, so a tie
            // goes to the one earlier in AllMonster.
            monster = Monster.AllMonster.OrderBy(m => MapGrid.Distance(m.BlowGrid, hero.BlowGrid)).First();
            monster.BlowGrid.Mode = Grid_Mode.Show;
            monster.SetProperty(GameProperty.dodge, 0, false);
            hero.SetProperty(GameProperty.nap, 200);
            float hp = monster.GetProperty(GameProperty.nhp);
            // The skill is built fresh from its config instead of being taken from the hero's
            // list, so the ranger does not need to own it; the 200 action points set above pay for
            // it.
            new ActiveSkill(ConfigDataBase.GetData<ActiveSkillConfig>(skill), hero).Use(monster);
            return hp;
        }

        [Fact]
        public void AShotFliesToItsTargetAndHurtsItWhenItLands()
        {
            Monster monster;
            float hp = RangedShot("射击", out monster);
            // After one frame the arrow exists but health is unchanged, which shows the damage
            // waits for the arrow to arrive.
            Engine.Frame();
            var arrow = Object.FindObjectOfType<BulletLine>();
            Assert.NotNull(arrow);
            Assert.Equal(hp, monster.GetProperty(GameProperty.nhp));
            Engine.Frames(60);
            // arrow == null uses UnityEngine.Object's equality, which counts a destroyed object as
            // null, so this checks that the arrow removed itself; Assert.Null would not see that.
            Assert.True(arrow == null);
            // the hit explodes where the arrow lands and deals the damage at its peak
            Assert.NotNull(monster.GetComponentInChildren<Explode>());
            Assert.True(monster.GetProperty(GameProperty.nhp) < hp);
        }

        [Fact]
        public void ALaserBeamsToItsTargetHurtsItAndGoesOut()
        {
            Monster monster;
            float hp = RangedShot("激光", out monster);
            Engine.Frame();
            var laser = Object.FindObjectOfType<Laser>();
            Assert.NotNull(laser);
            Assert.True(laser.loop.activeSelf);
            // Unlike the arrow, the beam has already hurt the target after one frame.
            Assert.True(monster.GetProperty(GameProperty.nhp) < hp);
            // the keeper puts the beam out, then removes it once its time is up
            Engine.Frames(150);
            Assert.True(laser == null);
        }

        [Fact]
        public void AHealChosenFromTheSkillBarRestoresTheTappedAllysHealth()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            // Health is lowered first so the heal has room to raise it, and it is read back
            // instead of assumed.
            hero.SetProperty(GameProperty.nhp, -100);
            float hp = hero.GetProperty(GameProperty.nhp);
            hero.SetProperty(GameProperty.nap, 200);
            // Single picks the frame labelled 圣光 and throws if the bar shows none or more than
            // one.
            Game.Press(SkillBar.Instance.pos.GetComponentsInChildren<SkillFrame>().Single(f => f.skillName.text == "圣光"));
            Engine.Frame();
            // Pressing a targeted skill opens the target mask instead of using the skill at once.
            Assert.True(TargetSelectMask.Instance.Open);
            // the hollow at the mask's own depth, so the tap hits both
            var hollow = TargetSelectMask.Instance.hollowPos.GetChild(0);
            // x and y stay as they are, so the tapped screen point is still over the hollow; only
            // the depth changes.
            hollow.position = new Vector3(hollow.position.x, hollow.position.y, TargetSelectMask.Instance.mask.transform.position.z);
            Game.Tap(hollow.position);
            Engine.Frames(60);
            Assert.False(TargetSelectMask.Instance.Open);
            Assert.True(hero.GetProperty(GameProperty.nhp) > hp);
            // The cooldown left after the heal is 2; the skill is taken from the hero's own list,
            // so it is the same object the bar used.
            Assert.Equal(2, hero.ActiveSkills.First(s => s.SkillName == "圣光").ResidualCd);
        }

        [Fact]
        public void ARapidCooldownRefreshesTheUsersOtherSkillsAndItsTurn()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            var heal = hero.ActiveSkills.First(s => s.SkillName == "圣光");
            // The heal's cooldown is set by hand so the refresh has something to clear.
            heal.ResidualCd = 2;
            // a skill with no effect list of its own sits beside it
            var plain = new ActiveSkill(Game.Row<ActiveSkillConfig>("{ \"key\": \"plain\", \"cd\": 3, \"skill_effect\": null }"), hero);
            plain.ResidualCd = 3;
            hero.ActiveSkills.Add(plain);
            // The rapid skill has a single effect, RapidCd, with one argument row [0] and
            // target_count 1; Use gets null because no target is picked.
            var rapid = new ActiveSkill(Game.Row<ActiveSkillConfig>("{ \"key\": \"rapid\", \"carry\": [0, 0], \"target_count\": 1, \"skill_effect\": [\"RapidCd\"], \"arg_float\": [[0]] }"), hero);
            rapid.Use(null);
            Engine.Frames(30);
            Assert.Equal(0, heal.ResidualCd);
            // plain has a null skill_effect and still drops to 0, so the refresh also reaches
            // skills that have no effects.
            Assert.Equal(0, plain.ResidualCd);
            // Acted is false again, so the refresh also gives the hero its turn back.
            Assert.False(hero.Acted);
        }

        // A skill left to the collector once it is destroyed.
        private static System.WeakReference DestroyedSkill(Hero hero)
        {
            var skill = new ActiveSkill(ConfigDataBase.GetData<ActiveSkillConfig>("斩击"), hero);
            skill.DestroySelf();
            // Only a WeakReference leaves this method, so no local in the test's frame keeps the
            // skill reachable and the collector is free to reclaim it.
            return new System.WeakReference(skill);
        }

        [Fact]
        public void ADestroyedSkillIsFreedWithItsEffectCreator()
        {
            var hero = Game.Battle("圣骑士")[0];
            var skill = DestroyedSkill(hero);
            // Two frames pass first, so any cleanup done on the frames after DestroySelf has run.
            Engine.Frames(2);
            // Collect, wait for finalizers, then collect again: objects kept alive only through
            // finalizable ones are freed in the second pass.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Assert.False(skill.IsAlive);
        }

        [Fact]
        public void AHeroHitAgainWhileDyingDiesOnce()
        {
            var hero = Game.Battle("圣骑士")[0];
            var monster = Monster.AllMonster.First();
            int deaths = 0;
            // Only deaths whose who is this hero are counted, so a monster dying adds nothing.
            System.Action<DeadReason> count = dr => deaths += dr.who == (ICharacter)hero ? 1 : 0;
            // The listener is registered on a global messenger, so the finally block removes it;
            // otherwise later tests would keep counting into this closure.
            MessengerCenter<DeadReason>.AddListener(MSG_Charcter.Die, count);
            try
            {
                // 100000 damage is meant to exceed the hero's health, so the first hit kills and
                // the second lands on a dying hero; 1 death is expected, not 2.
                hero.UnderAttack(new Damage { damage = 100000, source = monster, target = hero });
                hero.UnderAttack(new Damage { damage = 100000, source = monster, target = hero });
            }
            finally
            {
                MessengerCenter<DeadReason>.RemoveListener(MSG_Charcter.Die, count);
            }
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void APassiveSkillKeepsItsStateOnTheHero()
        {
            Game.EndBattle();
            Game.Ready();
            var heros = Game.Battle("圣骑士");
            var hero = heros[0];
            float def = hero.GetProperty(GameProperty.def);
            var toughness = new PassiveSkill(ConfigDataBase.GetData<PassiveSkillConfig>("坚韧"), hero);
            hero.PassiveSkills.Add(toughness);
            // Setting Active applies the passive: defence rises by 5, for example from 10 to 15,
            // and a state keyed 坚韧 joins the hero's StatesContainer.
            toughness.Active = true;
            Assert.Equal(def + 5, hero.GetProperty(GameProperty.def));
            Assert.Contains(hero.StatesContainer, s => s.config.key == "坚韧");
        }

        [Fact]
        public void AComaStateTakesTheUnitsTurn()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            // The coma state comes from the parameter config, and the hero is passed as both of
            // the first two units.
            var stun = new State(ParameterConfig.Data.coma_state, hero, hero, false);
            hero.StatesContainer.AddState(stun);
            Assert.True(hero.StatesContainer.Any(s => s.Coma()));
        }

        [Fact]
        public void APotionFromTheBarHealsTheActiveHero()
        {
            // The battle is ended before the stock is set, so the next battle's potion bar is
            // built with the 2 potions.
            Game.EndBattle();
            // PharmacyDic maps a potion config to how many are held; with two, the test can see
            // the count drop to one.
            DataWare.PharmacyDic[ConfigDataBase.GetData<PharmacyConfig>("药水")] = 2;
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            hero.SetProperty(GameProperty.nhp, -50);
            float hp = hero.GetProperty(GameProperty.nhp);
            // a long press shows the potion and uses none
            var potion = PharmacyBar.Instance.addPos.GetComponentInChildren<Pharmacy>();
            Game.Press(potion, hold: 0.6f);
            Engine.Frames(6);
            Assert.NotNull(InformData.Instance.content.GetComponentInChildren<ItemGoWithInfrom>());
            // Single also checks that only one kind of potion is stocked; the count is still 2
            // after the long press.
            Assert.Equal(2, DataWare.PharmacyDic.Values.Single());
            Game.Press(potion);
            // A plain press uses one potion at once, with no frame run: health goes from hp to hp
            // + 30 and the stock from 2 to 1.
            Assert.Equal(hp + 30, hero.GetProperty(GameProperty.nhp));
            Assert.Equal(1, DataWare.PharmacyDic.Values.Single());
        }

        [Fact]
        public void UnitInformationShowsTheUnitsStatesAndSkills()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            hero.StatesContainer.AddState(new State(ParameterConfig.Data.coma_state, hero, hero, false));
            CharacterInform.Instance.Show(hero);
            Engine.Frame();
            Assert.True(CharacterInform.Instance.Open);
            // The single coma state added above is the only state listed.
            Assert.Single(CharacterInform.Instance.stateFramePos.GetComponentsInChildren<StateInform>());
            var health = CharacterInform.Instance.propertyFrame.proPos.GetComponentsInChildren<PropertyPair>().First();
            // The first property pair shows current over maximum health as whole numbers; the int
            // casts truncate, so 75.6 of 120 shows "75/120".
            Assert.Equal((int)hero.GetProperty(GameProperty.nhp) + "/" + (int)hero.GetProperty(GameProperty.hp), health.p_value.text);
            // There is one SkillInform for each active and passive skill.
            Assert.Equal(hero.ActiveSkills.Count + hero.PassiveSkills.Count, CharacterInform.Instance.skillFramePos.GetComponentsInChildren<SkillInform>().Length);
            // shown for a monster while open, it lists the monster's alone
            var monster = Monster.AllMonster.First();
            CharacterInform.Instance.Show(monster);
            Engine.Frame();
            // The list is empty once the monster is shown, so the hero's state row was replaced,
            // not added to.
            Assert.Empty(CharacterInform.Instance.stateFramePos.GetComponentsInChildren<StateInform>());
            Assert.Equal(monster.ActiveSkills.Count + monster.PassiveSkills.Count, CharacterInform.Instance.skillFramePos.GetComponentsInChildren<SkillInform>().Length);
        }

        [Fact]
        public void EndingTheTurnHandsItOn()
        {
            Game.Battle("圣骑士", "游侠");
            var hero = Game.HeroTurn();
            // Acted is set before the press; the Recorder going inactive shows the turn left this
            // hero.
            hero.Acted = true;
            Game.Press(OnScene.Instance, "endTurn");
            Assert.False(hero.Recorder.Active);
        }

        [Fact]
        public void TheButtonsTakeNoTapDuringTheMonsterTurn()
        {
            Game.Battle("圣骑士");
            foreach (var m in Monster.AllMonster)
            {
                // Each monster is woken so the monster turn has units to act.
                m.ForceWake();
            }
            Game.HeroTurn().Acted = true;
            Game.Press(OnScene.Instance, "endTurn");
            // Up to 300 frames run until the monster turn starts; the assert below fails if it
            // never came.
            for (int i = 0; i < 300 && !RoundManager.MonsterTrun; i++)
            {
                Engine.Frame();
            }
            Assert.True(RoundManager.MonsterTrun);
            Game.Press(OnScene.Instance, "surrender");
            // No message box opens, so the surrender press was ignored while the monsters were
            // acting.
            Assert.False(MsgBox.Instance.Show);
        }

        [Fact]
        public void AForcedWinPaysTheGoldAndASurrenderLosesAfterConfirming()
        {
            // the force win button shows under the test control only
            GameManager.Instance.testControl = true;
            // testControl is reset in finally so a failed assert cannot leave the button showing
            // for later tests.
            try
            {
                Game.Battle("圣骑士");
                Game.HeroTurn();
                int money = DataWare.Money;
                Game.Press(UnityEngine.Object.FindObjectOfType<ForceWinButton>());
                Assert.True(Settlement.Instance.titleWin.activeSelf);
                // Gold rises by the gold_reward of task config 1, the task this battle is expected
                // to be.
                Assert.Equal(money + ConfigDataBase.GetData<TaskConfig>(1).gold_reward, DataWare.Money);
            }
            finally
            {
                GameManager.Instance.testControl = false;
            }

            Game.Battle("圣骑士");
            Game.HeroTurn();
            Assert.Null(UnityEngine.Object.FindObjectOfType<ForceWinButton>());
            Game.Press(OnScene.Instance, "surrender");
            // Surrender alone settles nothing; the loss comes only after the message box's ok is
            // pressed.
            Assert.False(Settlement.Instance.Show);
            Game.Press(MsgBox.Instance, "contaniner/ok");
            // Three frames let the loss settle before the result title and gameStop are checked.
            Engine.Frames(3);
            Assert.True(Settlement.Instance.titleLoss.activeSelf);
            Assert.True(Stage.gameStop);
        }

        [Fact]
        public void TheCameraFocusesOnAUnitAndADragMovesIt()
        {
            Game.Battle("圣骑士");
            Game.HeroTurn();
            var cam = Camera.main.transform;
            // The room is wider than the view, so the camera moves along x within the room.
            var monster = Monster.AllMonster.OrderBy(m => -Mathf.Abs(m.transform.position.x)).First();
            monster.BlowGrid.Mode = Grid_Mode.Show;
            Stage.Instance.Focus(monster);
            Engine.Frames(120);
            // After 120 frames of focus, the camera sits on the monster's side and more than 0.5
            // from the centre.
            Assert.Equal(Mathf.Sign(monster.transform.position.x), Mathf.Sign(cam.position.x));
            Assert.True(Mathf.Abs(cam.position.x) > 0.5f);

            // A drag over the room moves the view the other way.
            var grid = Stage.roomContainer.grids[4, 4];
            Vector3 from = Camera.main.WorldToScreenPoint(grid.transform.position);
            float before = cam.position.x;
            // way is the camera's side; the pointer is dragged toward that side, 20 pixels a frame
            // up to 200, and the view should then move back toward the centre.
            float way = Mathf.Sign(before);
            for (int i = 0; i <= 10; i++)
            {
                Input.SetMouse(from + new Vector3(20 * i * way, 0, 0), true);
                Engine.Frame();
            }
            // The button is released at the drag's last point, 200 pixels out, which ends the
            // drag.
            Input.SetMouse(from + new Vector3(200 * way, 0, 0), false);
            Engine.Frame();
            Assert.True(Mathf.Abs(cam.position.x) < Mathf.Abs(before));
        }

        [Fact]
        public void ADialogShowsOverItsSpeakerWithItsFace()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            ChaDialog.SetDialog(hero, "前进！", "汗");
            Engine.Frames(5);
            var dialog = Object.FindObjectOfType<ChaDialog>();
            Assert.Equal("前进！", dialog.text.text);
            // The face prefab is instantiated under face, so its child carries Unity's "(Clone)"
            // suffix after the name passed in.
            Assert.Equal("汗(Clone)", dialog.face.GetChild(0).name);
        }

        [Fact]
        public void TheNextDialogShowsWhenTheSpeakerOfTheShownOneDies()
        {
            var heros = Game.Battle("圣骑士", "游侠");
            Game.HeroTurn();
            // Both lines are queued together; the second should wait until the first speaker's
            // line is gone.
            ChaDialog.SetDialog(heros[0], "第一句");
            ChaDialog.SetDialog(heros[1], "第二句");
            Engine.Frames(5);
            // Marking the first speaker dead should take its line down so the queue moves on to
            // the second.
            heros[0].Dead = true;
            Engine.Frames(10);
            Assert.Contains(InformData.Instance.GetComponentsInChildren<ChaDialog>(), d => d.text.text == "第二句");
        }

        [Fact]
        public void TheDialogQueueMovesOnPastAnUnknownSpeakerAndAnEndedBattle()
        {
            var heros = Game.Battle("圣骑士", "游侠");
            Game.HeroTurn();
            ChaDialog.SetDialog(heros[0], "第一句");
            ChaDialog.SetDialog(heros[1], "第二句");
            Engine.Frames(5);
            // A speaker given only by a name that matches no unit; after 120 frames the second
            // hero's line must still be the one shown.
            ChaDialog.SetDialog("无名氏", "第三句");
            Engine.Frames(120);
            Assert.Contains(InformData.Instance.GetComponentsInChildren<ChaDialog>(), d => d.text.text == "第二句");

            // the time sync on resume fails and goes back to the start with the dialog on screen;
            // the next battle's dialogs show
            SceneManager.LoadScene("start");
            // Two frames let the scene switch finish before the next battle opens.
            Engine.Frames(2);
            var hero = Game.Battle("圣骑士")[0];
            ChaDialog.SetDialog(hero, "下一战");
            Engine.Frames(5);
            Assert.Contains(InformData.Instance.GetComponentsInChildren<ChaDialog>(), d => d.text.text == "下一战");
        }

        [Fact]
        public void AnArrowRoundAHeroHidesTowardATakenCellAndShowsOnceItIsFree()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            // the arrows are left, down, right and up
            int[] sides = { 2, 3, 4, 1 };
            // FindIndex gives the position in sides of the first direction with a cell that holds
            // no unit; for example, if left is taken and down is free, side is 1 and sides[1] is
            // 3. The test needs at least one such side.
            int side = System.Array.FindIndex(sides, s => hero.BlowGrid.GetAdj(s) != null && hero.BlowGrid.GetAdj(s).onto == null);
            var cell = hero.BlowGrid.GetAdj(sides[side]);
            // directButtons is indexed by the position in sides, not by the direction number.
            var arrow = hero.GetComponentInChildren<DirectButtonControler>().directButtons[side].moveButtom;
            bool empty = cell.IsEmpty;
            // IsEmpty is flipped by hand, and the original value is put back at the end.
            cell.IsEmpty = false;
            Engine.Frame();
            Assert.False(arrow.activeSelf);
            cell.IsEmpty = true;
            Engine.Frame();
            Assert.True(arrow.activeSelf);
            cell.IsEmpty = empty;
        }
    }
}

/*
 * Tests the RPN formula evaluator and several input and layout controls: a long press on a hero in
 * battle, SuperLayoutAuto's stacking, SuperScrool handing a drag between nested ScrollRects, and
 * the warehouse tabs' toggle group. Dispose ends a battle opened by a test before the next test
 * loads a scene.
 */
using Assets.Scripts.SuperUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DungeonChess.Tests
{
    public class FormulaAndControlTests : System.IDisposable
    {
        public void Dispose()
        {
            Game.EndBattle();
        }

        [Fact]
        public void RpnFormulasReadBoundValuesAndWriteBackAnAssignment()
        {
            var skill = new Property();
            skill["rank"] = 10;
            var rpn = new RPN(new[] { "skill_rank", "2", "*", "5", "-" });
            // BandPrefix binds the prefix "skill" to the property, so the token skill_rank reads
            // skill["rank"]: 10 * 2 - 5 = 15.
            rpn.BandPrefix("skill", skill);
            Assert.Equal(15, rpn.Excute());
            // "5 2 -": the top of the stack is the right operand
            Assert.Equal(3, new RPN(new[] { "5", "2", "-" }).Excute());

            // The formula computes 10 + 1, and "=" assigns that to the following token skill_rank,
            // writing 11 into the bound property as well as returning it.
            var assign = new RPN(new[] { "skill_rank", "1", "+", "=", "skill_rank" });
            assign.BandPrefix("skill", skill);
            Assert.Equal(11, assign.Excute());
            Assert.Equal(11, skill["rank"]);
            // Two operands with no operator leave two values on the stack, and Excute throws
            // RPNException.
            Assert.Throws<RPNException>(() => new RPN(new[] { "1", "2" }).Excute());
        }

        [Fact]
        public void ALongPressOnAHeroOpensItsInformation()
        {
            Game.Battle("圣骑士");
            var hero = Game.HeroTurn();
            // held past the half second a long press needs
            // the camera settles on the hero whose turn it is, so a still finger stays a press
            Engine.Frames(120);
            Game.Tap(hero.transform.position, 20);
            Assert.True(CharacterInform.Instance.Open);
        }

        [Fact]
        public void AutoLayoutStacksTheChildrenAndFitsItsSize()
        {
            var list = new GameObject("list").AddComponent<SuperLayoutAuto>();
            list.interval = 10;
            list.PaddingTop = 5;
            list.PaddingBottom = 5;
            for (int i = 0; i < 3; i++)
            {
                var row = new GameObject("row").GetComponent<RectTransform>();
                row.sizeDelta = new Vector2(100, 100);
                row.SetParent(list.transform, false);
            }
            Engine.Frame();
            // Three rows 100 high, with 10 between them and 5 of padding at the top and bottom,
            // give 5 + 100 + 10 + 100 + 10 + 100 + 5 = 330.
            Assert.Equal(330, ((RectTransform)list.transform).sizeDelta.y);
            // Each row sits at its centre, measured down from the top: -(5 + 50) = -55 for the
            // first, then -(5 + 100 + 10 + 50) = -165 for the second.
            Assert.Equal(-55, list.transform.GetChild(0).localPosition.y);
            Assert.Equal(-165, list.transform.GetChild(1).localPosition.y);
        }

        [Fact]
        public void ACrossDragHandsTheScrollToTheParentList()
        {
            var outer = new GameObject("outer").AddComponent<ScrollRect>();
            var inner = new GameObject("inner");
            inner.transform.SetParent(outer.transform, false);
            var innerRect = inner.AddComponent<ScrollRect>();
            // The inner list scrolls only vertically, so a drag that runs mostly sideways belongs
            // to the outer list.
            innerRect.horizontal = false;
            var handOff = inner.AddComponent<SuperScrool>();
            handOff.autoGetParentScroll = true;
            Engine.Frame();
            // From (0,0) to (50,5) the drag is mostly horizontal, off the inner list's axis, so
            // the outer list takes it and the inner one is disabled.
            var down = new PointerEventData { pressPosition = new Vector2(0, 0), position = new Vector2(50, 5) };
            handOff.OnBeginDrag(down);
            Assert.True(outer.enabled);
            Assert.False(innerRect.enabled);
            // From (0,0) to (5,50) the drag is mostly vertical, so the inner list takes it back
            // and the outer one is disabled.
            var along = new PointerEventData { pressPosition = new Vector2(0, 0), position = new Vector2(5, 50) };
            handOff.OnBeginDrag(along);
            Assert.True(innerRect.enabled);
            Assert.False(outer.enabled);

            // with no list above it, a list turns to the drag's own axis
            var alone = new GameObject("alone").AddComponent<ScrollRect>();
            alone.horizontal = false;
            var own = alone.gameObject.AddComponent<SuperScrool>();
            own.autoGetParentScroll = true;
            Engine.Frame();
            own.OnBeginDrag(down);
            // The sideways drag turns the list horizontal and turns its vertical scrolling off.
            Assert.True(alone.horizontal);
            Assert.False(alone.vertical);
        }

        [Fact]
        public void TheWarehouseTabsTurnOnThroughTheToggleGroupOnlyOnChange()
        {
            Game.Home();
            int changes = 0;
            // The listener counts every onChange call of the tab group.
            Warehouse.Instance.group.onChange.AddListener(i => changes++);
            Game.Press(Home_Main.Instance, "warehouse");
            Game.Press(Warehouse.Instance, "eqpTab");
            Game.Press(Warehouse.Instance, "eqpTab");
            Game.Press(Warehouse.Instance, "itemTab");
            // Three tab presses give two changes, because the repeated press on eqpTab changes
            // nothing.
            Assert.Equal(2, changes);
        }
    }
}

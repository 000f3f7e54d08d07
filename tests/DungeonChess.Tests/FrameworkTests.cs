/*
 * Checks small framework helpers: SuperTool's SetParentAndZero and weighted picks, MoveArgs
 * movement, MessengerCenter and MessengeBulider listener handling, and ClickLimit's global click
 * lock. Each test makes its own GameObjects, and its message names are prefixed with the class
 * name so they meet no other test's listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void SetParentAndZeroPutsTheChildAtTheParentsOrigin()
        {
            var parent = new GameObject("pos").transform;
            parent.position = new Vector3(3, 4, 5);
            var child = new GameObject("icon").transform;
            child.position = new Vector3(9, 9, 9);
            child.localScale = new Vector3(2, 2, 2);

            // The child takes the parent's position with the offset added to z (5 - 0.1 = 4.9),
            // and its scale goes back to one.
            parent.SetParentAndZero(child, -0.1f);
            Assert.Equal(new Vector3(3, 4, 4.9f), child.position);
            Assert.Equal(Vector3.one, child.localScale);

            child.localScale = new Vector3(2, 2, 2);
            // With useBaseTransform the child keeps its scale of 2.
            SuperTool.SetParentAndZero(parent, child, useBaseTransform: true);
            Assert.Equal(new Vector3(2, 2, 2), child.localScale);
        }

        [Fact]
        public void AWeightSectionPicksOnlyIndexesWithWeight()
        {
            // Only index 1 has weight, so every pick is 1; with all weights zero RanPoint returns
            // -1.
            var section = SuperTool.CreateWeightSection(new List<int> { 0, 5, 0 });
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(1, section.RanPoint());
            }
            Assert.Equal(-1, SuperTool.CreateWeightSection(new List<int> { 0, 0 }).RanPoint());
        }

        [Fact]
        public void AMoveEndsAtItsTargetAndCallsBack()
        {
            var mover = new GameObject("bullet");
            var target = new GameObject("grid");
            target.transform.position = new Vector3(2, 0, 0);
            var arg = MoveArgs.CreateMoveArg(mover, target, 3);
            int calls = 0;
            arg.callback = o => calls++;
            arg.MoveTo2D();

            // After ten frames the mover is halfway, at x = 1, and the callback has not run;
            // twenty frames more put it at the target with exactly one callback.
            Engine.Frames(10);
            Assert.Equal(0, calls);
            Assert.Equal(1f, mover.transform.position.x, 3);
            Engine.Frames(20);
            Assert.Equal(1, calls);
            Assert.Equal(target.transform.position, mover.transform.position);
        }

        /// <summary>
        /// Listener is a MonoBehaviour, so destroying its GameObject leaves Hear registered on a
        /// destroyed object.
        /// </summary>
        private class Listener : MonoBehaviour
        {
            public int heard;

            public void Hear(int n)
            {
                heard += n;
            }
        }

        [Fact]
        public void PostDropsAListenerWhoseObjectIsDestroyed()
        {
            var listener = new GameObject("listener").AddComponent<Listener>();
            MessengerCenter<int>.AddListener("FrameworkTests.Post", listener.Hear);
            MessengerCenter<int>.Post("FrameworkTests.Post", 2);
            Assert.Equal(2, listener.heard);

            // The next Post drops the destroyed object's listener, so heard stays 2; once no
            // listener is left, a Post with REQUIRE_LISTENER throws.
            Object.DestroyImmediate(listener.gameObject);
            MessengerCenter<int>.Post("FrameworkTests.Post", 3);
            Assert.Equal(2, listener.heard);
            Assert.ThrowsAny<System.Exception>(() => MessengerCenter<int>.Post("FrameworkTests.Post", 3, MessengerMode.REQUIRE_LISTENER));

            // a builder whose listener a Post dropped still removes its others
            var gone = new GameObject("gone").AddComponent<Listener>();
            int kept = 0;
            var builder = MessengeBulider.Create("FrameworkTests.Builder");
            builder.AddListener<int>("FrameworkTests.Gone", gone.Hear);
            builder.AddListener<int>("FrameworkTests.Kept", n => kept += n);
            Object.DestroyImmediate(gone.gameObject);
            // This Post drops the gone listener that the builder recorded; Remove must still take
            // the Kept listener off, so kept stays 0 after the post that follows.
            MessengerCenter<int>.Post("FrameworkTests.Gone", 1);
            MessengeBulider.Remove("FrameworkTests.Builder");
            MessengerCenter<int>.Post("FrameworkTests.Kept", 4);
            Assert.Equal(0, kept);
        }

        [Fact]
        public void AClickLimitLocksClicksForItsLife()
        {
            Engine.Frames(2);
            Assert.True(ClickLimit.AlowClick);
            var bullet = new GameObject("bullet");
            bullet.AddComponent<ClickLimit>();
            // A ClickLimit component locks clicks from the frame after it is added until the frame
            // after its object is destroyed.
            Engine.Frame();
            Assert.False(ClickLimit.AlowClick);
            Object.Destroy(bullet);
            Engine.Frame();
            Assert.True(ClickLimit.AlowClick);

            // A lock taken and released by hand still keeps clicks off until a frame has run.
            ClickLimit.AddLock(this);
            ClickLimit.UnLock(this);
            Assert.False(ClickLimit.AlowClick);
            Engine.Frame();
            Assert.True(ClickLimit.AlowClick);
        }
    }
}

using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DungeonChess.Tests
{
    public class EngineTests
    {
        [Fact]
        public void DestroySelfOnTimeWaitsItsTimeThenDestroysItsObject()
        {
            var go = new GameObject("effect");
            go.AddComponent<DestroySelfOnTime>().time = 0.5f;
            Engine.Frames(10);
            Assert.True(go != null);
            Engine.Frames(10);
            Assert.True(go == null);
        }
    }
}

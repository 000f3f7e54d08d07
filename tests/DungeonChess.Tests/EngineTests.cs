using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps one scene in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// A test fails where the engine logged an exception during it.
[assembly: DungeonChess.Tests.NoEngineErrors]

namespace DungeonChess.Tests
{
    public class NoEngineErrorsAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(System.Reflection.MethodInfo test)
        {
            // Cleared before each test, so errors logged by an earlier test cannot fail this one.
            Engine.Errors.Clear();
        }

        public override void After(System.Reflection.MethodInfo test)
        {
            Assert.Empty(Engine.Errors);
        }
    }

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
            // Unity's overloaded equality makes a destroyed object compare equal to null even
            // though the reference itself is kept.
            Assert.True(go == null);
        }

        [Fact]
        public void APrefabCopyHasItsOwnPartsAndTheGameFillsThem()
        {
            var prefab = Resources.Load<GameObject>("TextItem");
            var item = Object.Instantiate(prefab).GetComponent<TxtItem>();
            bool clicked = false;
            item.Init("撤退", () => clicked = true);
            // Game.Press sends the click to the copy's enabled handlers, which call the action
            // given to Init.
            Game.Press(item);

            Assert.True(clicked);
            Assert.Equal("撤退", item.transform.Find("label").GetComponent<UnityEngine.UI.Text>().text);
            // The prefab's own text stays empty, because Init changed only the copy's parts.
            Assert.Equal("", prefab.GetComponent<TxtItem>().text[0].text);
            Assert.Null(Resources.Load<GameObject>("NoSuchPrefab"));
        }

        [Fact]
        public void LoadingASceneKeepsOnlyWhatDontDestroyOnLoadKeeps()
        {
            SuperTouch.AlowFun = null; // first use makes the touch helper, kept across scenes
            var sceneObject = new GameObject("button");
            sceneObject.AddComponent<GameObjectButton>();
            string loaded = null;
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (s, m) => loaded = s.name;
            SceneManager.sceneLoaded += onLoaded;
            var op = SceneManager.LoadSceneAsync("home");
            // One frame completes the async load and raises sceneLoaded with the new scene's name.
            Engine.Frame();
            SceneManager.sceneLoaded -= onLoaded;

            Assert.True(op.isDone);
            Assert.Equal("home", loaded);
            // The button's object was not kept across scenes, so the load destroyed it, while the
            // touch helper survives.
            Assert.True(sceneObject == null);
            Assert.NotNull(GameObject.Find("SuperTouchHelper"));
        }
    }
}

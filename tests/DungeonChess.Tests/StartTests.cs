/*
 * Runs the start path from the start scene. A tap on StartScene goes through the load scene and
 * back to start, where a refusal tip is shown. build is hooked to sceneLoaded and fills each scene
 * as it loads: start through StartSceneHost.Build, and load from the scene file under the test
 * binaries' folder, with the RandomTip text kept in loadTip. Each test adds build before loading
 * start and removes it once its waits are over.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace DungeonChess.Tests
{
    public class StartTests
    {
        // the tip the load scene showed as it came up
        private static string loadTip;

        private static readonly UnityAction<Scene, LoadSceneMode> build = (s, m) =>
        {
            if (s.name == "start")
            {
                StartSceneHost.Build();
            }
            else if (s.name == "load")
            {
                Object.Instantiate(Prefab.FromFile(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Scenes", "load.scene")));
                // The tip is read as soon as the load scene is made, since that scene is replaced
                // when the switch returns to start.
                loadTip = Object.FindObjectOfType<RandomTip>().content.text;
            }
        };

        [Fact]
        public void TheTapRunsTheStartPathToTheLicenceRefusal()
        {
            Game.EndBattle();
            SceneManager.sceneLoaded += build;
            SceneManager.LoadScene("start");
            Engine.Frames(2);
            // The start scene must show its version text as "1.0@1".
            Assert.Equal("1.0@1", StartSceneHost.VersionText());

            // Cleared so that only the load scene reached by this tap can set it.
            loadTip = null;
            Object.FindObjectOfType<StartScene>().OnClick();
            // Steps up to 600 frames, stopping early once the start scene reports a tip; a null
            // tip means none has shown yet.
            for (int i = 0; i < 600 && StartSceneHost.TipText() == null; i++)
            {
                Engine.Frame();
            }
            SceneManager.sceneLoaded -= build;

            // The load scene showed a random tip while the switch ran.
            Assert.Equal("多带药水", loadTip);
            // Config, resources and the local-clock fallback ran; login and activation were refused.
            Assert.True(SuperConfig.IsDone);
            Assert.True(SuperResource.IsDone);
            Assert.True(SuperTimer.IsSetDate);
            Assert.Equal("start", SceneManager.GetActiveScene().name);
            Assert.Equal("此版本未激活或激活数已满", StartSceneHost.TipText());
        }

        [Fact]
        public void EveryTapRunsTheSwitchButErrorsAreTippedOnce()
        {
            Game.EndBattle();
            SceneManager.sceneLoaded += build;
            SceneManager.LoadScene("start");
            for (int tap = 0; tap < 2; tap++)
            {
                Engine.Frames(2);
                var start = Object.FindObjectOfType<StartScene>();
                start.OnClick();
                // until the refusal brings back a new start scene with its tip
                for (int i = 0; i < 600 && (start != null || StartSceneHost.TipText() == null); i++)
                {
                    Engine.Frame();
                }
            }
            SceneManager.sceneLoaded -= build;
            // OnError is a private static field of SuperTimer read through reflection. One handler
            // after two full taps shows the start path subscribes only once.
            var onError = (System.Delegate)typeof(SuperTimer).GetField("OnError", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            Assert.Single(onError.GetInvocationList());
        }
    }
}

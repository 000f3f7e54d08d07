using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace DungeonChess.Tests
{
    /// <summary>
    /// Loads the config and the prefabs once, as GameStateManager.Switch does at the start.
    /// </summary>
    public static class Game
    {
        // Each test run starts as a first run of the game: no save.
        static Game()
        {
            UnityEngine.PlayerPrefs.DeleteAll();
        }

        public static void Ready()
        {
            if (!SuperConfig.IsDone)
            {
                SuperConfig.LoadAsync(null);
            }
            if (!SuperResource.IsDone)
            {
                SuperResource.LoadAsync();
            }
            // the start scene's GameManager, kept across scenes
            StartSceneHost.BuildGameManager();
        }

        /// <summary>
        /// A battle still open ends the way the player leaves one (a loss), so the next scene starts
        /// clean.
        /// </summary>
        public static void EndBattle()
        {
            if (Stage.Instance != null && Stage.roomContainer != null)
            {
                Stage.Cheating_Lost(false);
            }
            if (Stage.Instance != null)
            {
                // the player reads the result before tapping on: effects under way finish
                Engine.Frames(60);
            }
        }

        /// <summary>
        /// A config row read from JSON as SuperConfig reads the tables, for a row the data has not.
        /// </summary>
        public static T Row<T>(string json) where T : ConfigDataBase
        {
            Ready();
            var joins = new List<Action>();
            var read = typeof(SuperConfig).GetMethod("ReadRow", BindingFlags.NonPublic | BindingFlags.Static);
            var row = (T)read.Invoke(null, new object[] { typeof(T), JsonMapper.ToObject(json), joins });
            joins.ForEach(join => join());
            return row;
        }

        /// <summary>
        /// Loads a scene as the engine would, with the objects of its description (Scenes/NAME.scene).
        /// </summary>
        public static void Load(string scene, Action loaded = null)
        {
            Ready();
            EndBattle();
            UnityAction<Scene, LoadSceneMode> build = (s, m) =>
            {
                if (s.name != scene)
                {
                    return;
                }
                UnityEngine.Object.Instantiate(Prefab.FromFile(Path.Combine(AppContext.BaseDirectory, "Scenes", scene + ".scene")));
                if (loaded != null)
                {
                    loaded();
                }
            };
            SceneManager.sceneLoaded += build;
            try
            {
                SceneManager.LoadScene(scene);
                Engine.Frame();
            }
            finally
            {
                SceneManager.sceneLoaded -= build;
            }
            GameStateManager.activeScene = scene;
            Engine.Frames(2);
        }

        /// <summary>
        /// The home scene after a first run's new game (DataWare.InitData), as the start leaves it.
        /// </summary>
        public static void Home()
        {
            Ready();
            DataWare.InitData();
            Load("home");
        }

        /// <summary>
        /// Raises the star level as won emergency tasks do (DataWare.StarLevelUp), runs the body, then
        /// keeps the first board alone again, so the next test starts at star level 1.
        /// </summary>
        public static void AtStarLevel(int level, Action body)
        {
            while (DataWare.StarLevel < level)
            {
                DataWare.StarLevelUp(DataWare.broads.Last().config);
            }
            try
            {
                body();
            }
            finally
            {
                FirstBoardOnly();
            }
        }

        /// <summary>
        /// Keeps the first board alone, at star level 1, as a new game has it.
        /// </summary>
        public static void FirstBoardOnly()
        {
            var first = DataWare.broads[0];
            DataWare.broads.Clear();
            DataWare.AddBroad(first);
        }

        /// <summary>
        /// A tap on the screen where a world point shows, as the player's finger gives it.
        /// </summary>
        public static void Tap(Vector3 world, int holdFrames = 1)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            for (int i = 0; i < holdFrames; i++)
            {
                Input.SetMouse(screen, true);
                Engine.Frame();
            }
            Input.SetMouse(screen, false);
            Engine.Frame();
        }

        /// <summary>
        /// A tap on a UI control (the owner's object, or its child at path), as the engine's event
        /// system gives it: pointer down, up and click to the handlers there that are active and
        /// enabled. A finger held for some seconds runs their frames between down and up.
        /// </summary>
        public static void Press(Component owner, string path = null, float hold = 0)
        {
            var go = path == null ? owner.gameObject : owner.transform.Find(path).gameObject;
            Func<IEnumerable<MonoBehaviour>> live = () => go.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled);
            foreach (var handler in live().OfType<IPointerDownHandler>())
            {
                handler.OnPointerDown(new PointerEventData());
            }
            Engine.Frames((int)Math.Ceiling(hold / Engine.FixedStep));
            foreach (var handler in live().OfType<IPointerUpHandler>())
            {
                handler.OnPointerUp(new PointerEventData());
            }
            foreach (var handler in live().OfType<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData());
            }
        }

        /// <summary>
        /// Runs frames until a hero has the turn (monsters play theirs on the way), and returns it.
        /// </summary>
        public static Hero HeroTurn()
        {
            for (int i = 0; i < 3000; i++)
            {
                var hero = Hero.AllHeros.FirstOrDefault(h => h.Recorder.Active);
                if (hero != null && !RoundManager.MonsterTrun && !Hero.Moving && ClickLimit.AlowClick)
                {
                    return hero;
                }
                Engine.Frame();
            }
            var now = SingleObject<RoundManager>.Instance.runders.FirstOrDefault(r => r.Recorder.Active);
            throw new InvalidOperationException("no hero turn came; the turn is " + now + ", monster turn " + RoundManager.MonsterTrun + ", moving " + Hero.Moving + ", clicks " + ClickLimit.AlowClick + ", heroes " + Hero.AllHeros.Count);
        }

        /// <summary>
        /// The battlefield as Home_Expedition.GameInit opens it: the heroes of the data and the room of task 1.
        /// </summary>
        public static List<Hero> Battle(params string[] heroKeys)
        {
            return Battle(new Task_Saver { taskId = 1 }, heroKeys);
        }

        /// <summary>
        /// The battlefield of a task taken from the first board.
        /// </summary>
        public static List<Hero> Battle(Task_Saver task, params string[] heroKeys)
        {
            // The same room and the same dice every time.
            UnityEngine.Random.InitState(1);
            var heros = new List<Hero>();
            Load("battlefield", () =>
            {
                foreach (var key in heroKeys)
                {
                    var data = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>(key));
                    data.actProperty[GameProperty.lv] = 1;
                    data.AddSkill(data.config.default_skill);
                    data.PrepareExpediton();
                    Hero h = SuperResource.GetInstance("Hero").GetComponent<Hero>();
                    h.Init(data);
                    heros.Add(h);
                }
                // the task was taken from the first board's list
                Home_Task_Manager.useBroad = DataWare.broads[0];
                Stage.Instance.CreatRoom(task, heros);
            });
            return heros;
        }
    }
}

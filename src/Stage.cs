/*
 * Runs a battle stage as a singleton. Init installs A* cost functions and the checks that gate
 * scene buttons, touches and UI, and routes round messages to OnRound. CreatRoom loads the task
 * config, builds and centres the room and clamps the camera; Focus and On_Drag then move the
 * camera, each move passing through BorderInspection. LateUpdate checks for a win or loss each
 * frame until gameStop is set. Win_Action and Loss show the settlement, grant rewards on a win,
 * and end in StageClear, which resets the static battle state shared through taskConfig,
 * taskSaver, roomContainer and gameStop.
 */
using Assets.Scripts.SuperUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Stage : SingleGameObject<Stage>
{
    public SpriteRenderer standardGrid;
    public float standardHeight { get; private set; }
    public float standardWidth { get; private set; }
    private Vector2 cameraSize;
    private float BottomUiDis { get { return 0.7f; } }
    private float TopUiDis { get { return 0.7f; } }

    private RoomContainer lockRoom;
    public static TaskConfig taskConfig;
    public static Task_Saver taskSaver;

    private bool drag;
    public static bool gameStop;
    public static RoomContainer roomContainer;
    private bool triggered;

    protected override void Init()
    {
        // Every step costs 1 and the heuristic is MapGrid.Distance, so paths are the shortest in
        // grid steps.
        AStarManager.EvaluateG = (center, near) =>
         {
             return 1;
         };

        AStarManager.EvaluateH = (node1, node2) =>
        {
            MapGrid grid1 = node1.GetComponent<MapGrid>();
            MapGrid grid2 = node2.GetComponent<MapGrid>();
            return MapGrid.Distance(grid1, grid2);
        };

        // World size of one standard grid cell, from the sprite bounds times the scale.
        standardHeight = standardGrid.sprite.bounds.size.y * standardGrid.transform.localScale.y;
        standardWidth = standardGrid.sprite.bounds.size.x * standardGrid.transform.localScale.x;

        // Scene buttons are refused during the monster turn, while a hero moves, or while HeroMenu
        // or TargetSelectMask is open.
        GameObjectButton.AlowFun =
            () =>
            {
                if (RoundManager.MonsterTrun)
                    return false;
                else if (Hero.Moving == true)
                    return false;
                else if (SingleGameObject<HeroMenu>.Instance.Open)
                    return false;
                else if (SingleGameObject<TargetSelectMask>.Instance.Open)
                    return false;
                return true;
            };

        SuperTouch.AlowFun = (tf) =>
        {
            // Touches with screen y below 135 or above 1790, scaled by CameraSize.ScaleHeight, are
            // dropped, as are touches while CharacterInform is open, clicks are locked or the game
            // is stopped.
            if (tf.ScreenPosition.y < 135 * CameraSize.ScaleHeight || tf.ScreenPosition.y > 1790 * CameraSize.ScaleHeight)
                return false;
            else if (SingleGameObject<CharacterInform>.Instance.Open)
                return false;
            else if (ClickLimit.AlowClick == false)
                return false;
            else if (gameStop)
                return false;
            return true;
        };

        SuperUIBase.AlowFun = () =>
        {
            // UI is blocked in the monster turn unless testControl is on or the game is stopped,
            // and also while a hero moves or clicks are locked.
            if (SingleGameObject<GameManager>.Instance.testControl == false && RoundManager.MonsterTrun && !gameStop)
                return false;
            else if (Hero.Moving)
                return false;
            else if (ClickLimit.AlowClick == false)
                return false;
            return true;
        };

        MessengeBulider builder = MessengeBulider.Create(this);
        builder.AddListener<int>(MSG_RoundCounter.RoundPass, OnRound);
    }

    /// <summary>
    /// Stops the camera coroutine so it never drives the camera after this stage object is gone. A
    /// battle still open when the scene goes (a failed time sync goes back to the start) is cleared,
    /// so its units and rounds are not carried into the next battle.
    /// </summary>
    private void OnDestroy()
    {
        SuperTimer.CoroutineStop("CameraFocus", CoroutineStopMode.Normal);
        if (roomContainer != null)
        {
            StageClear();
        }

        MessengeBulider.Remove(this);
    }

    private void LateUpdate()
    {
        if (gameStop)
            return;
        // Dead monsters are pruned in place; i-- keeps the next entry from being skipped.
        for (int i = 0; i < Monster.AllMonster.Count; i++)
        {
            if (Monster.AllMonster[i].Dead)
                Monster.AllMonster.RemoveAt(i--);
        }

        // Only units in the Monster camp count toward clearing; other units in AllMonster are
        // ignored.
        int count = Monster.AllMonster.Count((monster) => { return monster.Camp == Camp.Monster; });

        if (taskConfig.mission == Mission.ClearEnemy)
        {
            // ClearEnemy wins once none remain and CheckRein allows it; Win sets gameStop, so
            // later frames return early.
            if (count <= 0)
            {
                if (Win())
                    return;
            }
        }
        if (Hero.AllHeros.Count <= 0)
        {
            if (Loss(true))
                return;
        }
        // A counter above round_limit loses, e.g. a limit of 10 loses at round 11.
        if (SingleObject<RoundCounter>.Instance.counter > taskConfig.round_limit)
        {
            if (Loss(true))
                return;
        }
    }

    public void CheatingLost()
    {
        Cheating_Lost();
    }

    /// <summary>
    /// Ignored while the settlement is shown. With confirm, Loss(true) runs only from the surrender
    /// box's accept callback.
    /// </summary>
    public static void Cheating_Lost(bool confirm = true)
    {
        if (SingleGameObject<Settlement>.Instance.Show)
            return;
        if (confirm)
        {
            SingleGameObject<MsgBox>.Instance.SetContent(LanguageConfig.GetContent("text_surrender"), () =>
            {
                Loss(true);
            }, null);
        }
        else
        {
            Loss(false);
        }
    }

    /// <summary>
    /// Takes the same reward path as a normal win and skips only CheckRein.
    /// </summary>
    public void CheatingWin()
    {
        if (SingleGameObject<Settlement>.Instance.Show)
            return;
        Win_Action(false);
    }

    /// <summary>
    /// With appointed true, heroes get no Win, and base gold with a single fixed-drop pass is used
    /// even in high mode.
    /// </summary>
    public static void Cheating_Win()
    {
        if (SingleGameObject<Settlement>.Instance.Show)
            return;
        Win_Action(true);
    }

    private static bool Win()
    {
        if (CheckRein() == false)
            return false;
        Win_Action(false);
        return true;
    }

    /// <summary>
    /// Win is blocked until the last reinforcement round has come, e.g. last entry 5 needs counter
    /// 5 or more.
    /// </summary>
    private static bool CheckRein()
    {
        var cond = roomContainer.config.round_rein;
        if (cond != null)
        {
            if (SingleObject<RoundCounter>.Instance.counter < cond[cond.Count() - 1])
                return false;
        }
        return true;
    }

    /// <summary>
    /// gold_reward2, fix_reward_mul and the second weight tables apply only in high mode without
    /// appointed; otherwise gold_reward, one pass and the first tables. Emergency tasks also raise
    /// the star level and are removed from the home task list.
    /// </summary>
    private static void Win_Action(bool appointed)
    {
        gameStop = true;
        SingleGameObject<Settlement>.Instance.Victory();
        if (appointed == false)
        {
            foreach (var hero in Hero.AllHeros)
            {
                hero.data.Win(taskConfig);
            }
        }
        bool high = DataWare.CheckDiffMode(taskConfig);
        if (taskSaver.emerg)
        {
            DataWare.StarLevelUp(Home_Task_Manager.useBroad.config);
            Home_Task_Manager.RemoveTask(taskSaver);
        }
        if (high == true && appointed == false)
        {
            SingleGameObject<Settlement>.Instance.SetGold(taskConfig.gold_reward2);
            DataWare.Money += taskConfig.gold_reward2;
        }
        else
        {
            SingleGameObject<Settlement>.Instance.SetGold(taskConfig.gold_reward);
            DataWare.Money += taskConfig.gold_reward;
        }
        int mul = (high && appointed == false) ? taskConfig.fix_reward_mul : 1;
        // For example, fix_reward_mul 2 with three keys adds six items.
        for (int i = 0; i < mul; i++)
        {
            foreach (var itemKey in taskSaver.itemFixDropList)
            {
                ItemConfig itemConfig = ConfigDataBase.GetData<ItemConfig>(itemKey);
                Item item = Item.Creat(itemConfig);
                GameObject obj = SuperResource.GetInstance("ItemWithName");
                ItemWithName itemWithName = obj.GetComponent<ItemWithName>();
                itemWithName.Init(item);
                SingleGameObject<Settlement>.Instance.AddItem(obj);
            }
        }
        List<Equip> equipList = null;
        if (high == true && appointed == false)
        {
            if (taskConfig.eqp_count_weight2 != null)
            {
                equipList = new List<Equip>();
                // The equipment count is drawn from the count weights; each piece then draws an
                // index that picks both equips[index] and quality weight row index.
                WeightSection weightSectionEqpCount = SuperTool.CreateWeightSection(taskConfig.eqp_count_weight2.ToList());
                int eqpCount = weightSectionEqpCount.RanPoint();
                WeightSection weightSection = SuperTool.CreateWeightSection(taskConfig.eqp_drop_weight.ToList());
                for (int i = 0; i < eqpCount; i++)
                {
                    int ranCount = weightSection.RanPoint();
                    EquipConfig eqpConfig = taskConfig.equips[ranCount];
                    WeightSection w = SuperTool.CreateWeightSection(taskConfig.quality_weight2.ToList(ranCount));
                    Equip equip = Equip.Creat(eqpConfig
                        , taskConfig.eqp_level
                        , w.RanPoint()
                        );
                    equipList.Add(equip);
                }
            }
        }
        else
        {
            if (taskConfig.eqp_count_weight != null)
            {
                equipList = new List<Equip>();
                WeightSection weightSectionEqpCount = SuperTool.CreateWeightSection(taskConfig.eqp_count_weight.ToList());
                int eqpCount = weightSectionEqpCount.RanPoint();
                WeightSection weightSection = SuperTool.CreateWeightSection(taskConfig.eqp_drop_weight.ToList());
                for (int i = 0; i < eqpCount; i++)
                {
                    int ranCount = weightSection.RanPoint();
                    EquipConfig eqpConfig = taskConfig.equips[ranCount];
                    WeightSection w = SuperTool.CreateWeightSection(taskConfig.quality_weight.ToList(ranCount));
                    Equip equip = Equip.Creat(eqpConfig
                        , taskConfig.eqp_level
                        , w.RanPoint()
                        );
                    equipList.Add(equip);
                }
            }
        }
        if (equipList != null)
        {
            foreach (var equip in equipList)
            {
                var obj = SuperResource.GetInstance("EqpInWare");
                obj.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                // Settlement copies are shown at 0.85 scale with their SuperDrag removed.
                Object.Destroy(obj.GetComponent<SuperDrag>());
                var eqpInWare = obj.GetComponent<EqpInWare>();
                eqpInWare.Init(equip);
                eqpInWare.ShowName(true);
                SingleGameObject<Settlement>.Instance.AddItem(obj);
            }
        }
        // Clearance adds 3 in high mode, otherwise the task's diff.
        if (roomContainer != null)
        {
            if (high)
            {
                DataWare.ClearanceAdd(3);
            }
            else
            {
                DataWare.ClearanceAdd(taskConfig.diff);
            }
        }
        StageClear();
    }

    /// <summary>
    /// Always returns true, so LateUpdate stops checking for that frame.
    /// </summary>
    private static bool Loss(bool inBattle)
    {
        gameStop = true;
        SingleGameObject<Settlement>.Instance.Failed(inBattle);
        StageClear();
        return true;
    }

    /// <summary>
    /// Resets all static battle state: monsters are destroyed, the hero and organ lists are
    /// cleared, rounds are reset, the room is destroyed and roomContainer nulled, and pharmacy data
    /// is emptied. OnDestroy treats a non-null roomContainer as a battle still open.
    /// </summary>
    private static void StageClear()
    {
        foreach (var monster in Monster.AllMonster)
        {
            monster.DestroySelf();
        }
        Monster.AllMonster.Clear();
        Hero.AllHeros.Clear();
        Organs.Clear();
        SingleObject<RoundManager>.Instance.Clear();
        if (roomContainer != null)
        {
            roomContainer.DestroySelf();
            roomContainer = null;
        }

        DataWare.PharmacyDic.Clear();
    }

    /// <summary>
    /// Order matters: taskConfig and roomContainer are set before the room is built, the camera
    /// size is measured before BorderInspection uses it, and gameStop is cleared last.
    /// </summary>
    public void CreatRoom(Task_Saver taskSaver, List<Hero> heros)
    {
        Stage.taskSaver = taskSaver;
        taskConfig = ConfigDataBase.GetData<TaskConfig>(taskSaver.taskId);
        roomContainer = new RoomContainer();
        roomContainer.Init(taskConfig.room);
        ViewLock(roomContainer);
        roomContainer.CreatRoom(heros);
        cameraSize = CameraSize.CamearSizeInWorld(Camera.main);
        BorderInspection();
        gameStop = false;
    }

    public void ViewLock(RoomContainer room)
    {
        lockRoom = room;
        lockRoom.RoomGameObject.transform.SetParent(transform);
        // Centres the room on the stage, e.g. a 10 × 8 room sits at (-5, -4).
        lockRoom.RoomGameObject.transform.localPosition = -lockRoom.roomSize / 2;
    }

    /// <summary>
    /// On each axis where the room is larger than the view, clamps the camera inside the room;
    /// otherwise centres it at 0. E.g. a room at x -5 with width 10 and a view width of 6 keeps x
    /// within -2 to 2.
    /// </summary>
    private void BorderInspection()
    {
        Transform cameraTransform = Camera.main.transform;

        if (lockRoom.roomSize.x > cameraSize.x)
        {
            if (cameraTransform.position.x > lockRoom.Position.x + lockRoom.roomSize.x - cameraSize.x / 2)
            {
                cameraTransform.position = SuperTool.SetVectorX(cameraTransform.position, lockRoom.Position.x + lockRoom.roomSize.x - cameraSize.x / 2);
            }
            else if (cameraTransform.position.x < lockRoom.Position.x + cameraSize.x / 2)
            {
                cameraTransform.position = SuperTool.SetVectorX(cameraTransform.position, lockRoom.Position.x + cameraSize.x / 2);
            }
        }
        else
        {
            cameraTransform.position = SuperTool.SetVectorX(cameraTransform.position, 0);
        }

        // Vertically, 0.7 is reserved at the top and bottom; e.g. a room at y -4 with height 8 and
        // a view height of 6 lets y range from -1.7 to 1.7, keeping the room edges 0.7 inside the
        // view.
        if (lockRoom.roomSize.y > cameraSize.y - BottomUiDis - TopUiDis)
        {
            if (cameraTransform.position.y > lockRoom.Position.y + lockRoom.roomSize.y - cameraSize.y / 2 + TopUiDis)
            {
                cameraTransform.position = SuperTool.SetVectorY(cameraTransform.position, lockRoom.Position.y + lockRoom.roomSize.y - cameraSize.y / 2 + TopUiDis);
            }
            else if (cameraTransform.position.y < lockRoom.Position.y + cameraSize.y / 2 - BottomUiDis)
            {
                cameraTransform.position = SuperTool.SetVectorY(cameraTransform.position, lockRoom.Position.y + cameraSize.y / 2 - BottomUiDis);
            }
        }
        else
        {
            cameraTransform.position = SuperTool.SetVectorY(cameraTransform.position, 0);
        }
    }

    public void Focus(ISearch tar)
    {
        // Restarting replaces any running focus, and clearing drag lets the new loop run.
        SuperTimer.CoroutineStop("CameraFocus");
        drag = false;
        SuperTimer.CoroutineStart(CamearFocus(tar, 3), "CameraFocus");
    }

    private System.Collections.IEnumerator CamearFocus(ISearch tar, float speed)
    {
        Transform cam = Camera.main.transform;
        float z = cam.position.z;
        // Waits until the target's grid is shown before moving.
        yield return SuperTimer.WaitUntil((o) => tar.BlowGrid.Mode == Grid_Mode.Show);
        // Runs until a drag starts or the target's transform is gone.
        while (drag == false)
        {
            if (tar.GetTransform == null)
                yield break;

            Vector2 pos = cam.transform.position;
            Vector2 tarPos = tar.GetTransform.position;
            // Moves speed × DeltaTime of the remaining distance each frame, e.g. 3 × 0.02 = 6%, so
            // the motion eases in; z is kept.
            pos = Vector2.Lerp(pos, tarPos, speed * SuperTimer.DeltaTime);
            Vector3 camPos = new Vector3(pos.x, pos.y, z);
            cam.transform.position = camPos;
            BorderInspection();
            yield return SuperTimer.WaitFrame(1);
        }
    }

    public void On_Click(TouchInfrom tf)
    {
        if (SingleGameObject<HeroMenu>.Instance.Open)
        {
            SingleGameObject<HeroMenu>.Instance.Hide();
        }
    }

    public void On_Drag(TouchInfrom tf)
    {
        SingleGameObject<HeroMenu>.Instance.Hide();
        // Only drags on the stage's children pan, and setting drag ends any focus loop.
        if (tf.ChildTouched(transform))
        {
            drag = true;
            Transform cameraTransform = Camera.main.transform;
            if (lockRoom.roomSize.x > cameraSize.x)
            {
                // The camera moves against the drag offset, and only on axes where the room
                // exceeds the view.
                cameraTransform.position = SuperTool.SetVectorX(cameraTransform.position, cameraTransform.position.x - tf.DragOffest.x);
            }
            if (lockRoom.roomSize.y > cameraSize.y - BottomUiDis - TopUiDis)
            {
                cameraTransform.position = SuperTool.SetVectorY(cameraTransform.position, cameraTransform.position.y - tf.DragOffest.y);
            }
            BorderInspection();
        }
    }

    public Transform GetTransform
    {
        get { return this.transform; }
    }

    public void OnHeroUnderAttack(Hero hero)
    {
        // The dialogue plays at most once per Stage instance, only in tasks 101 and 99001 at star
        // level 1 or below, and only when the attacked hero's config key matches.
        if (triggered)
            return;
        if (taskConfig.id == 101 || taskConfig.id == 99001)
        {
            if (DataWare.StarLevel <= 1)
            {
                if (hero.data.config.key == "神官")
                {
                    ChaDialog.SetDialog("神官", LanguageConfig.GetContent("dia_d1"), "哭");
                    ChaDialog.SetDialog("圣骑士", LanguageConfig.GetContent("dia_d2"), "汗");
                    ChaDialog.SetDialog("圣骑士", LanguageConfig.GetContent("dia_d3"));
                    ChaDialog.SetDialog("神官", LanguageConfig.GetContent("dia_d4"), "哭");
                    ChaDialog.SetDialog("圣骑士", LanguageConfig.GetContent("dia_d5"));
                    triggered = true;
                }
            }
        }
    }

    private void OnRound(int r)
    {
        // Adds a guide button on rounds 1 and 2 of task 101 at star level 1 or below; other rounds
        // and tasks do nothing.
        if (taskConfig.id == 101)
        {
            switch (r)
            {
                case 1:
                    if (DataWare.StarLevel <= 1)
                        SingleGameObject<GuideInBattlefield>.Instance.AddButton("help_行动条");
                    break;
                case 2:
                    if (DataWare.StarLevel <= 1)
                        SingleGameObject<GuideInBattlefield>.Instance.AddButton("help_行动值");
                    break;
            }
        }
    }
}

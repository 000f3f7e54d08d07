/*
 * Holds the player's persistent data in one static store, loaded once from a local Global_Save
 * record under SaveKey when the class is first touched. Items, heroes and boards are rebuilt from
 * the save keys listed in that record, and equipment from the saver objects it holds. Money,
 * inventory caps, the difficulty flag and per-star-level clearance counts live directly in the
 * record. Every mutator updates the in-memory list and the record's matching list together, then
 * calls Save, which batches writes into one deferred save a frame later. InitData seeds a new save
 * exactly once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using cn.bmob.io;
using cn.bmob.api;
using cn.bmob.http;
using cn.bmob.response;
using cn.bmob.exception;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public static class DataWare
{
    /// <summary>
    /// The single save record that all properties and lists below read from and write to; assigned
    /// only in the static constructor.
    /// </summary>
    static readonly Global_Save SaveData;
    const string SaveKey = "DungeonChess";
    /// <summary>
    /// Runtime objects rebuilt from the record at load; each list is kept in step with its key list
    /// in SaveData by the Add/Remove/Clear methods.
    /// </summary>
    public static readonly List<HeroData> heroDatas = new List<HeroData>();
    public static readonly List<Item> items = new List<Item>();
    public static readonly List<Broad> broads = new List<Broad>();
    /// <summary>
    /// Star level of the most recently added board, exposed through StarLevel.
    /// </summary>
    static int starLevel;
    public static readonly List<Equip> eqps = new List<Equip>();
    public static Dictionary<PharmacyConfig, int> PharmacyDic = new Dictionary<PharmacyConfig, int>();
    /// <summary>
    /// Set only when no save record existed at load, so callers know the store needs seeding
    /// through InitData.
    /// </summary>
    public static bool empty;

    /// <summary>
    /// Loads the record, or creates and saves a fresh one when none exists, then rebuilds each list
    /// by loading every stored key in order.
    /// </summary>
    static DataWare()
    {
        SaveData = SaveLocal.Load<Global_Save>(SaveKey, false);
        if (SaveData == null)
        {
            SaveData = new Global_Save();
            SaveData.SaveKey = SaveKey;
            SaveData.Save();
            empty = true;
        }
        Debug.Log(string.Format("读取到{0}个石头", SaveData.itemKeys.Count));
        foreach (var temp in SaveData.itemKeys)
        {
            var item = Item.Load(temp);
            DataWare.items.Add(item);
        }
        Debug.Log(string.Format("读取到{0}个英雄", SaveData.heroKeys.Count));
        foreach (var temp in SaveData.heroKeys)
        {
            var h = HeroData.Load(temp);
            heroDatas.Add(h);
        }
        Debug.Log(string.Format("读取到{0}个装备", SaveData.eqpSavers.Count));
        foreach (var temp in SaveData.eqpSavers)
        {
            var h = Equip.Load(temp);
            eqps.Add(h);
        }
        // With no boards saved, a board is created from BroadConfig 1 instead of loaded.
        if (SaveData.broadKeys.Count < 1)
        {
            Broad.Creat(ConfigDataBase.GetData<BroadConfig>(1));
        }
        else
        {
            foreach (var temp in SaveData.broadKeys)
            {
                var b = Broad.Load(temp);
                broads.Add(b);
            }
        }
        // Reads the last entry of broads, so at least one board must be in the list by this point.
        starLevel = broads[broads.Count - 1].config.star_level;
    }

    public static int Money
    {
        set
        {
            SaveData.money = value;
            Save();
        }
        get
        {
            return SaveData.money;
        }
    }

    public static int ItemMaxCount
    {
        set
        {
            SaveData.itemMaxCount = value;
            Save();
        }
        get
        {
            return SaveData.itemMaxCount;
        }
    }

    public static int EqpMaxCount
    {
        set
        {
            SaveData.eqpMaxCount = value;
            Save();
        }
        get
        {
            return SaveData.eqpMaxCount;
        }
    }

    public static bool DiffMode
    {
        set
        {
            SaveData.difficultyMode = value;
            Save();
        }
        get
        {
            return SaveData.difficultyMode;
        }
    }

    public static bool CheckDiffMode(TaskConfig task)
    {
        // True only when difficulty mode is on, the task's diff is 2 and its level is at least the
        // current star level. With StarLevel 3, a diff-2 task of level 3 passes and one of level 2
        // does not.
        return SaveData.difficultyMode && task.diff == 2 && task.task_level >= StarLevel;
    }

    /// <summary>
    /// Counts one clearance for the board currently in use, keyed by that board's star level as a
    /// string. Diff 0 to 3 map to clearanceCount1, clearanceCount2, clearanceCount3 and
    /// clearanceCount_hero. Any other diff increments nothing, but the threshold check and save
    /// still run.
    /// </summary>
    public static void ClearanceAdd(int diff)
    {
        string sl = Home_Task_Manager.useBroad.config.star_level.ToString();
        switch (diff)
        {
            case 0:
                // A missing key is added at 0 first so the increment below never hits an absent
                // entry.
                if (!SaveData.clearanceCount1.ContainsKey(sl))
                    SaveData.clearanceCount1.Add(sl, 0);
                SaveData.clearanceCount1[sl]++;
                break;
            case 1:
                if (!SaveData.clearanceCount2.ContainsKey(sl))
                    SaveData.clearanceCount2.Add(sl, 0);
                SaveData.clearanceCount2[sl]++;
                break;
            case 2:
                if (!SaveData.clearanceCount3.ContainsKey(sl))
                    SaveData.clearanceCount3.Add(sl, 0);
                SaveData.clearanceCount3[sl]++;
                break;
            case 3:
                if (!SaveData.clearanceCount_hero.ContainsKey(sl))
                    SaveData.clearanceCount_hero.Add(sl, 0);
                SaveData.clearanceCount_hero[sl]++;
                break;
        }
        // Once the weighted clearance score reaches the board's appoin_value, the board's
        // essential task is added, and only while the board's saver has not marked it emerged.
        if (GetAppoinValue() >= Home_Task_Manager.useBroad.config.appoin_value
            && !Home_Task_Manager.useBroad.saver.emerged)
        {
            Home_Task_Manager.useBroad.AddTask(Home_Task_Manager.useBroad.config.essential_task, false);
        }

        Save();
    }
    
    /// <summary>
    /// 通关普通任务胜利数
    /// </summary>
    public static int GetAppoinValue()
    {
        string sl = Home_Task_Manager.useBroad.config.star_level.ToString();
        // Weighted sum of the four clearance counts at the current board's star level. With
        // hypothetical weights [1,2,3,5] and counts 4,1,0,1, the result is 4+2+0+5 = 11.
        return ParameterConfig.Data.appoin_value[0] * ClearanceCount(sl,0)
        + ParameterConfig.Data.appoin_value[1] * ClearanceCount(sl, 1)
        + ParameterConfig.Data.appoin_value[2] * ClearanceCount(sl, 2)
        + ParameterConfig.Data.appoin_value[3] * ClearanceCount(sl, 3);
    }

    /// <summary>
    /// Missing entries read as 0, so unplayed star levels score nothing. A diff outside 0 to 3
    /// falls through the switch and throws.
    /// </summary>
    public static int ClearanceCount(string starLevel, int diff)
    {
        switch (diff)
        {
            case 0:
                {
                    if (!SaveData.clearanceCount1.ContainsKey(starLevel))
                        return 0;
                    return SaveData.clearanceCount1[starLevel];
                }
            case 1:
                {
                    if (!SaveData.clearanceCount2.ContainsKey(starLevel))
                        return 0;
                    return SaveData.clearanceCount2[starLevel];
                }
            case 2:
                {
                    if (!SaveData.clearanceCount3.ContainsKey(starLevel))
                        return 0;
                    return SaveData.clearanceCount3[starLevel];
                }
            case 3:
                {
                    if (!SaveData.clearanceCount_hero.ContainsKey(starLevel))
                        return 0;
                    return SaveData.clearanceCount_hero[starLevel];
                }
        }
        throw new ArgumentNullException();
    }

    public static void StarLevelUp(BroadConfig bc)
    {
        // Looks up the config one star level above bc. When no such config exists, nothing is
        // created.
        var newCfg = ConfigDataBase.GetDataByProperty<BroadConfig>("star_level", bc.star_level + 1);
        if (newCfg != null)
        {
            Broad.Creat(newCfg);
        }
    }

    /// <summary>
    /// Duplicates are ignored. Otherwise the hero's save key is appended so the next load restores
    /// it. The hero's own data is saved separately, as MakeHero does before calling this.
    /// </summary>
    public static void AddHero(HeroData hero)
    {
        if (heroDatas.Contains(hero))
            return;
        heroDatas.Add(hero);
        SaveData.heroKeys.Add(hero.saver.SaveKey);
        Save();
    }

    public static void AddItem(Item item)
    {
        if (items.Contains(item))
            return;
        items.Add(item);
        SaveData.itemKeys.Add(item.saver.SaveKey);
        Save();
    }

    /// <summary>
    /// Removes the object and its key together so the record never lists an item that is no longer
    /// held.
    /// </summary>
    public static void RemoveItem(Item item)
    {
        if (!items.Contains(item))
            return;
        items.Remove(item);
        SaveData.itemKeys.Remove(item.saver.SaveKey);
        Save();
    }

    /// <summary>
    /// With destroy false, only the lists are emptied and no item's DestroySelf is called.
    /// </summary>
    public static void ClearItem(bool destroy =true)
    {
        if (destroy)
        {
            foreach (var i in items)
            {
                i.DestroySelf();
            }
        }
        items.Clear();
        SaveData.itemKeys.Clear();
        Save();
    }

    /// <summary>
    /// Besides registering the board, this moves StarLevel to the added board's star level, so
    /// StarLevel follows the latest board added.
    /// </summary>
    public static void AddBroad(Broad broad)
    {
        if (broads.Contains(broad))
            return;
        broads.Add(broad);
        SaveData.broadKeys.Add(broad.saver.SaveKey);
        Save();
        starLevel = broad.config.star_level;
    }
    /// <summary>
    /// 互动颗粒度等级  称号id
    /// </summary>
    public static int StarLevel
    {
        get
        {
            return starLevel;
        }
    }

    public static Broad FindBroad(ulong findId)
    {
        return broads.Find(broad => broad.config.id == findId);
    }

    /// <summary>
    /// With first set, the equipment and its saver both go to index 0, so eqps and eqpSavers keep
    /// the same order. That order matters because load rebuilds eqps in eqpSavers order.
    /// </summary>
    public static void AddEqp(Equip equip, bool first = false)
    {
        if (eqps.Contains(equip))
            return;
        if (first)
        {
            eqps.Insert(0, equip);
            SaveData.eqpSavers.Insert(0, equip.saver);
        }
        else
        {
            eqps.Add(equip);
            SaveData.eqpSavers.Add(equip.saver);
        }
        Save();
    }

    public static void RemoveEqp(Equip equip)
    {
        if (!eqps.Contains(equip))
            return;
        eqps.Remove(equip);
        SaveData.eqpSavers.Remove(equip.saver);
        Save();
    }

    public static void ClearEqp(bool destroy=true)
    {
        if (destroy)
        {
            foreach (var i in eqps)
            {
                i.DestroySelf();
            }
        }
        eqps.Clear();
        SaveData.eqpSavers.Clear();
        Save();
    }

    /// <summary>
    /// True from the moment a deferred save has begun until its write finishes.
    /// </summary>
    static bool saving;

    /// <summary>
    /// imm writes the record at once via Save(true). Otherwise one deferred save is queued, and
    /// calls made while it is pending return early, so several changes in a frame produce one
    /// write.
    /// </summary>
    public static void Save(bool imm = false)
    {
        if (imm)
        {
            SaveData.Save(true);
        }
        else
        {
            if (saving)
                return;
            SuperTimer.CoroutineStart(WaitSave(), "LoadDataSave");
        }
    }

    /// <summary>
    /// Waits one frame before writing, so all changes made in the current frame go out in the same
    /// save.
    /// </summary>
    static IEnumerator WaitSave()
    {
        saving = true;
        yield return SuperTimer.WaitFrame(1);
        SaveData.Save();
        saving = false;
    }

    static bool _onceInit = false;

    /// <summary>
    /// Runs its seeding only on the first call per session, even if called again after a save wipe.
    /// </summary>
    public static void InitData()
    {
        if (_onceInit)
            return;
        _onceInit = true;
        MakeData();
        MakeHero();
    }

    /// <summary>
    /// Writes the fields directly rather than through the properties. They reach disk with a later
    /// Save, such as the one each AddHero in MakeHero triggers.
    /// </summary>
    static void MakeData()
    {
        SaveData.money = SingleGameObject<GameManager>.Instance.money;
        SaveData.itemMaxCount = 77;
        SaveData.eqpMaxCount = 50;
    }

    /// <summary>
    /// 初始化英雄
    /// </summary>
    static void MakeHero()
    {
        // Each entry in init_hero becomes a level-1 hero with its default skill. The hero is saved
        // on its own before AddHero records its key.
        foreach (var t in ParameterConfig.Data.init_hero)
        {
            var h = HeroData.Creat(t);
            h.actProperty["lv"] = 1;
            h.AddSkill(h.config.default_skill);
            h.Save();
            AddHero(h);
        }
    }


    static void MakeItem()
    {
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素A1");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素B1");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素C1");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素D1");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素E1");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素A2");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素B2");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素C2");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素D2");
            Item.Creat(config, false);
        }
        for (int i = 0; i < 10; i++)
        {
            var config = ConfigDataBase.GetData<ItemConfig>("维生素E2");
            Item.Creat(config, false);
        }
    }

    static void MakeEqp()
    {
        var eqpStrs = new[]
        {
            "匕首",
            "法杖",
            "弓箭",
            "锤",
            "斧",
            "剑",
            "头盔1",
            "头盔2",
            "头盔3",
            "头盔4",
            "头盔5",
            "头盔6",
            "盔甲1",
            "盔甲2",
            "盔甲3",
            "盔甲4",
            "盔甲5",
            "盔甲6",
            "戒指1",
            "饰品1",
            "戒指1",
            "戒指1",
            "戒指1"
        };
        foreach (var eqpStr in eqpStrs)
        {
            var e = Equip.Creat(ConfigDataBase.GetData<EquipConfig>(eqpStr), 10, 2);
            AddEqp(e);
        }
    }

    /// <summary>
    /// Serialized form of the whole store. Heroes, items and boards are stored as keys to their own
    /// saves, while equipment savers are stored inline.
    /// </summary>
    class Global_Save : SaveLocal
    {
        public int money;
        public int itemMaxCount;
        public readonly List<string> heroKeys = new List<string>();
        public readonly List<string> itemKeys = new List<string>();
        public readonly List<string> broadKeys = new List<string>();
        public readonly List<Eqp_Saver> eqpSavers = new List<Eqp_Saver>();
        public int eqpMaxCount;
        public bool difficultyMode;

        /// <summary>
        /// Clearance counts keyed by star level string. The four dictionaries hold diff 0, 1, 2 and
        /// the hero difficulty (diff 3) in that order.
        /// </summary>
        public readonly Dictionary<string, int> clearanceCount1 = new Dictionary<string, int>();
        
        public readonly Dictionary<string, int> clearanceCount2 = new Dictionary<string, int>();
        
        public readonly Dictionary<string, int> clearanceCount3 = new Dictionary<string, int>();

        public readonly Dictionary<string, int> clearanceCount_hero = new Dictionary<string, int>();
    }
}

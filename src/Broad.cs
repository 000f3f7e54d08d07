/*
 * Broad couples a BroadConfig with its persisted Broad_Saver. Creat builds a new one, backdates
 * its clock, saves it and registers it with DataWare. Load rebuilds one from a save key by
 * resolving the saved config id. AddTask turns a TaskConfig into a saved Task_Saver, and
 * Home_PerBoard's countdown decides when that happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class Broad
{
    public BroadConfig config;

    public Broad_Saver saver;

    private Broad()
    {
    }

    public static Broad Creat(BroadConfig config)
    {
        Broad broad = new Broad();
        broad.config = config;
        broad.saver = new Broad_Saver() { broadConfigId = config.id };
        broad.MaxTaskTime();
        broad.saver.Save(false);
        DataWare.AddBroad(broad);
        return broad;
    }

    public static Broad Load(string key)
    {
        Broad_Saver broadSaver = SaveLocal.Load<Broad_Saver>(key, true);
        return new Broad() { saver = broadSaver, config = ConfigDataBase.GetData<BroadConfig>(broadSaver.broadConfigId, true) };
    }

    /// <summary>
    /// Backdates regTime by cd_min × max_task_count minutes (10 and 3 give now minus 30), so the
    /// countdown treats every task slot as already due.
    /// </summary>
    public void MaxTaskTime()
    {
        saver.regTime = SuperTimer.Now.AddMinutes(-config.cd_min * config.max_task_count);
    }

    public void AddTask(TaskConfig tc, bool normal = true)
    {
        // The task starts at the board's regTime rather than the current time; Home_PerBoard
        // advances regTime to the moment this slot came due before it calls AddTask.
        Task_Saver task = new Task_Saver() { regTime = saver.regTime, taskId = tc.id };
        List<ItemConfig> drops = tc.fix_reward_drop.ToList();
        // fix_reward_count holds the lower and upper count, both included.
        int count = Random.Range(tc.fix_reward_count[0], tc.fix_reward_count[1] + 1);
        for (int i = 0; i < count; i++)
        {
            if (drops.Count <= 0)
                break;
            task.itemFixDropList.Add(drops.RandomElement().key);
        }
        task.Save(false);
        task.emerg = !normal;
        if (!normal)
            saver.emerged = true;
        saver.tasks.Add(task);
        saver.Save(false);
    }
}

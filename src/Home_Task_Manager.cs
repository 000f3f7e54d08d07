/*
 * Lists one board's tasks. Init stores the Broad in the static useBroad, rebuilds one Per_Task
 * card per Task_Saver, and sets the progress bar. The static RemoveTask overloads let other code
 * drop a task without this instance; the Task_Saver overload needs useBroad from an earlier Init.
 */
using Assets.Scripts.SuperUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Home_Task_Manager : SingleGameObject<Home_Task_Manager>
{
    public Transform taskPos;

    const string Per_Task = "Per_Task";

    public static Broad useBroad;

    public ProgressBar bar;

    protected override void Init()
    {
    }
    public void Init(Broad broad)
    {
        taskPos.ClearChild();
        useBroad = broad;
        foreach (var item in broad.saver.tasks)
        {
            var per = SuperResource.GetInstance(Per_Task);
            taskPos.SetParentWithLocal(per.transform);
            var mono = per.GetComponent<Home_PerTask>();
            mono.Init(item, broad);
        }

        // The ratio is capped at 1: e.g. 30 of 40 gives 0.75, and 50 of 40 gives 1.
        float pervent = (float)DataWare.GetAppoinValue() / useBroad.config.appoin_value;
        if (pervent > 1)
            pervent = 1;
        bar.SetPercent(pervent);
    }

    public static void RemoveTask(Task_Saver taskSaver)
    {
        useBroad.saver.tasks.Remove(taskSaver);
        useBroad.saver.Save(false);
        taskSaver.DeleteSelf();
    }

    public static void RemoveTask(Home_PerTask task)
    {
        task.DestroySelf();
    }

}

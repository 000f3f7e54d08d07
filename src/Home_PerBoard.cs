/*
 * Shows one board. Init lays out one star per star_level and stores the Broad. Update then runs
 * each frame: it drops expired tasks, refreshes the count and countdown texts, and adds a task
 * whenever a cd_min interval has run out. The board's saver.regTime is the shared clock. It is
 * pinned to now while the task list is full, clamped when more than a full queue's worth of time
 * has passed, and advanced by cd_min for each used slot.
 */
using Assets.Scripts.SuperUI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Home_PerBoard : MonoBehaviour
{
    public Broad broad;

    public Text taskCount;

    public Text countDown;

    public Transform startPos;

    public void Init(Broad broad)
    {
        this.broad = broad;
        startPos.ClearChild();
        for (int i = 0; i < broad.config.star_level; i++)
        {
            var go = SuperResource.GetInstance("star");
            startPos.SetParentWithLocal(go.transform);
        }
    }

    private void Update()
    {
        // Init must run first; until then Update does nothing.
        if (broad == null)
            return;
        CheckTimeOutTask();
        taskCount.text = string.Format("{0} {1}/{2}", LanguageConfig.GetContent("text_task_count"), broad.saver.tasks.Count, broad.config.max_task_count);
        string sm;
        //任务列表已满，一直阻塞计数器。
        if (broad.saver.tasks.Count >= broad.config.max_task_count)
        {
            sm = "--";
            broad.saver.regTime = SuperTimer.Now;
        }
        else
        {
            double allM = SuperTimer.TimePass(broad.saver.regTime, 1);
            //处理过期的时间
            if (allM > broad.config.cd_min * broad.config.max_task_count)
            {
                // Clamping means a long absence yields at most max_task_count due slots: with
                // cd_min 10 and max 3, two hours away leaves allM at exactly 30.
                broad.MaxTaskTime();
                allM = SuperTimer.TimePass(broad.saver.regTime, 1);
            }
            float s = broad.config.cd_min - (float)allM;
            if (s <= 0)
            {
                sm = string.Empty;
                // Advancing by cd_min instead of setting regTime to now keeps the leftover time.
                // With 30 minutes elapsed, one task is added per frame (s = -20, then -10, then 0)
                // until the three slots are used.
                broad.saver.regTime = broad.saver.regTime.AddMinutes(broad.config.cd_min);
                //添加新任务
                AddNewTask();
            }
            else
            {
                sm = SuperTimer.GameTimeFormat(s * 60);
            }
        }
        countDown.text = string.Format("{0} {1}", LanguageConfig.GetContent("text_task_count_down"), sm);
    }

    private void AddNewTask()
    {
        TaskConfig tc = broad.config.random_task.ToArray().RandomElement();
        // The new task would share this regTime, so a task whose time_out has already passed since
        // then is not added; the slot is still used up because regTime was advanced before this
        // call.
        double regCount = SuperTimer.TimePass(broad.saver.regTime, 1);
        if (regCount < tc.time_out)
            broad.AddTask(tc);
    }

    /// <summary>
    /// 检查过期的任务
    /// </summary>
    void CheckTimeOutTask()
    {
        for (int i = 0; i < broad.saver.tasks.Count; i++)
        {
            if (broad.saver.tasks[i].emerg)
                continue;
            var tc = ConfigDataBase.GetData<TaskConfig>(broad.saver.tasks[i].taskId, true);
            if(SuperTimer.TimePass(broad.saver.tasks[i].regTime, 1)  >= tc.time_out)
            {
                broad.saver.tasks.RemoveAt(i);
                // Steps back after RemoveAt so the task shifted into index i is checked too;
                // emergency tasks never expire here.
                i--;
            }
        }
        broad.saver.Save(false);
    }

    public void OnClick()
    {
        HomeManager.Instance.Switch(6);
        var mono = Home_Task_Manager.Instance;
        mono.Init(broad);
    }

    /// <summary>
    /// 重新刷新替换公告任务
    /// </summary>
    public void Fresh()
    {
        // Every replacement task is stamped with the same current regTime, and emergency tasks are
        // cleared along with the rest.
        broad.saver.tasks.Clear();
        for (int i = 0; i < broad.config.max_task_count; i++)
        {
            AddNewTask();
        }
    }
}

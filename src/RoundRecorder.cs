/*
 * Tracks one rounder's turn timing with two counters. recd_value is floored at 0 but otherwise
 * unbounded and decides turn order, while act_value stays within 0..100. Add_Act_Value moves both,
 * pre_value is scratch space for RoundManager's prediction, and each instance takes the next
 * InitIndex from a static count.
 */
using System;
using UnityEngine;

/// <summary>
/// 单位的行动计时记录
/// </summary>
public class RoundRecorder {

    private static int count;

    /// <summary>
    /// 可能为null
    /// </summary>
    private ICharacter cha;

    /// <summary>
    /// 初始化时分配的序号
    /// </summary>
    private readonly int initIndex;

    /// <summary>
    /// 目标单位行动计时
    /// </summary>
    private int act_value;

    /// <summary>
    /// 是否轮到该单位行动
    /// </summary>
    public bool Active {
        get { return active; }
        set {
            active = value;
            if (value) {
                Act_value = RoundManager.RounderCount;
            } else {
                //未行动的时候扣一半，已经行动了的全扣
                if (cha != null && !cha.Acted)
                    Add_Act_Value(-Act_value / 2);
                else
                    Add_Act_Value(-Act_value);
            }
            // This is called on every set, so On_SetActive has to be assigned first.
            On_SetActive(value);
        }
    }

    public RoundRecorder(ICharacter cha)
    {
        initIndex = count++;
        this.cha = cha;
    }

    public int InitIndex {
        get { return initIndex; }
    }

    public int Act_value {
        get { return act_value; }
        // Clamps to 0..100 and leaves recd_value alone.
        set {
            if (value < 0)
                value = 0;
            else if (value > RoundManager.RounderCount)
                value = RoundManager.RounderCount;
            act_value = value;
        }
    }

    /// <summary>
    /// 被行动的目标
    /// </summary>
    public Transform transform;

    /// <summary>
    /// 实时记录
    /// </summary>
    private int recd_value;

    public int Recd_value {
        get { return recd_value; }
    }

    /// <summary>
    /// 预测记录
    /// </summary>
    public int pre_value;

    public void PreReset() {
        pre_value = Recd_value;
    }


    public void Add_Act_Value(int add) {
        recd_value += add;
        if (recd_value < 0)
            recd_value = 0;

        act_value += add;
        if (act_value < 0)
            act_value = 0;
        else if (act_value > RoundManager.RounderCount)
            act_value = RoundManager.RounderCount;
    }



    /// <summary>
    /// 回合加速的数值
    /// </summary>
    public Func<int> GetTurnAdd;

    /// <summary>
    /// 设置激活状态时的回调
    /// </summary>
    public Action<bool> On_SetActive;

    private bool active;

    public void Coma() {
        Add_Act_Value(-Act_value);
    }
}

/*
 * Runs turn order for every registered rounder. A turn goes to the rounder whose recorded value is
 * highest among those at or above 100; when none qualifies, each one gains its GetTurnAdd and the
 * search repeats. RoundPass ends the current turn, removes dead characters, may grant a morale
 * extra turn, refreshes the action bar from Prediction and activates the next rounder. Prediction
 * runs the same selection on pre_value copies, and Queue lets one rounder skip ahead once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 行动计时器， 进度条，到100的时候就可以行动了
/// 单位完成行动后继续计算进度条
/// </summary>
public class RoundManager : SingleObject<RoundManager> {
    public const int RounderCount = 100;

    /// <summary>
    /// 方便初始化的时候排序
    /// </summary>
    public static int initIndex;

    public static bool MonsterTrun;

    public List<IRounder> runders = new List<IRounder>();
    public void Clear() {
        runders.Clear();
    }

    protected override void Init() {
    }

    public void AddRounder(IRounder rounder) {
        // The first unit added also registers the round counter and resets its count and its
        // action value to 0, so each battle's rounds start from nothing.
        if (!runders.Contains(SingleObject<RoundCounter>.Instance)) {
            SingleObject<RoundCounter>.Instance.counter = 0;
            RoundRecorder counterRecorder = SingleObject<RoundCounter>.Instance.Recorder;
            // Adding the negated record floors recd_value at 0 before Act_value is cleared.
            counterRecorder.Add_Act_Value(-counterRecorder.Recd_value);
            counterRecorder.Act_value = 0;
            runders.Add(SingleObject<RoundCounter>.Instance);
        }
        if(runders.Contains(rounder))
            throw new ArgumentException("重复的runder");
        runders.Add(rounder);
        // Going through the Active setter deducts from the record and calls On_SetActive, so the
        // recorder's callback must already be set.
        rounder.Recorder.Active = false;
    }

    private IRounder forceRounder;

    /// <summary>
    /// 催促
    /// </summary>
    /// <param name="rounder"></param>
    public void Queue(IRounder rounder) {
        if (!runders.Contains(rounder)) {
            throw new ArgumentException("插队者不存在于runders里？");
        }
        // Only one rounder can wait here; a later call replaces an earlier one.
        forceRounder = rounder;
    }

    private void SortRunders() {
        runders.Sort((r1, r2) => {
            if (!(r1 is RoundCounter) && r2 is RoundCounter) {
                return -1;
            }
            if (r1 is RoundCounter && !(r2 is RoundCounter)) {
                return 1;
            }
            if (r1.Recorder.InitIndex < r2.Recorder.InitIndex) {
                return -1;
            }
            if (r1.Recorder.InitIndex > r2.Recorder.InitIndex) {
                return 1;
            }
            return 0;
        });
    }

    /// <summary>
    /// 接下来行动的角色预测
    /// </summary>
    public List<IRounder> Prediction() {
        //预测结果
        var result = new List<IRounder>();
        //CounterIcon是个静态
        CounterIcon.counterText = SingleObject<RoundCounter>.Instance.counter;
        // Each CounterIcon created from this result increments counterText in Awake, so the icons
        // number rounds upward from the current count.
        if (runders.Count > 0) {
            runders.ForEach((r) => {
                // Copying each record into pre_value lets the simulation below spend values
                // without changing the real turn state.
                r.Recorder.PreReset();
            });
            if (forceRounder != null) {
                result.Add(forceRounder);
                forceRounder.Recorder.pre_value -= RounderCount;
            }
            while (result.Count < ParameterConfig.Data.action_bar_lenght) {
                //找出行动时间最大的，然后该时间相应扣除100
                float value = 0;
                IRounder runder = null;
                foreach (var r in runders) {
                    var recd = r.Recorder;
                    // The strict > with value starting at 0 gives ties to the earlier rounder in
                    // the list: with A and B both at 120, A is picked and drops to 20.
                    if (recd.pre_value >= RounderCount && recd.pre_value > value) {
                        value = recd.pre_value;
                        runder = r;
                    }
                }
                if (runder != null) {
                    if (runder is RoundCounter) {
                        // The round counter restarts from 0, while other rounders keep their
                        // surplus, so 130 becomes 30.
                        runder.Recorder.pre_value = 0;
                    }
                    else {
                        runder.Recorder.pre_value -= RounderCount;
                    }
                    result.Add(runder);
                }
                else {
                    //如果没人达到循环，就给所有人加速度
                    foreach (var r in runders) {
                        var recd = r.Recorder;
                        recd.pre_value += recd.GetTurnAdd();
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 结束当前行动者的行动，passer为空时找出当前激活的行动者
    /// </summary>
    public void RoundPass(IRounder passer = null) {
        for (int i = 0; i < runders.Count; i++) {
            //清除死掉的人
            var cha = runders[i] as ICharacter;
            if (cha != null && cha.Dead) {
                // Stepping i back keeps the element that shifted into this slot from being
                // skipped.
                runders.RemoveAt(i--);
            }
        }
        // When the game is stopped, only the cleanup above happens and no turn is handed on.
        if (Stage.gameStop)
            return;

        if (passer == null) {
            for (int i = 0; i < runders.Count; i++) {
                //找出激活的行动者来
                if (runders[i].Recorder.Active) {
                    passer = runders[i];
                    break;
                }
            }
        }
        var cha2 = passer as ICharacter;
        // A successful positive morale roll gives the same character another turn at once: Active
        // stays true, Act_value is refilled to 100, nap is set from apRecovery and nmove from
        // move, and the prediction is not refreshed.
        if (cha2 != null && MoraleCheck(cha2, true)) {
            cha2.Recorder.Act_value = RounderCount;
            cha2.SetProperty(GameProperty.nap, (int)cha2.GetProperty(GameProperty.apRecovery));
            cha2.SetProperty(GameProperty.nmove, (int)cha2.GetProperty(GameProperty.move), false);
            cha2.Acted = false; //连续行动时 重置行动状态
            return;
        }

        if (passer != null)
            passer.Recorder.Active = false;

        SingleGameObject<ActionBar>.Instance.FreshHeadIcon(Prediction());
        IRounder runder=null;
        if (forceRounder != null) {
            runder = forceRounder;
            forceRounder = null;
        }
        float value = 0;
        while (runder == null) {
            foreach (var r in runders) {
                var recd = r.Recorder;
                if (recd.Recd_value >= RounderCount && recd.Recd_value > value) {
                    value = recd.Recd_value;
                    runder = r;
                }
            }
            if (runder == null) {
                //如果没人达到循环，就给所有人加速度
                foreach (var r in runders) {
                    var recd = r.Recorder;
                    recd.Add_Act_Value(recd.GetTurnAdd());
                }
            }
        }
        runder.Recorder.Active = true;
        MonsterTrun = !(runder is Hero);

        if (SingleGameObject<HeroMenu>.Instance.Open) {
            SingleGameObject<HeroMenu>.Instance.Hide();
        }
        if (SingleGameObject<CharacterInform>.Instance.Open) {
            SingleGameObject<CharacterInform>.Instance.Close();
        }
        MessengerCenter.Post(MSG_Round.RoundPass);
    }

    /// <summary>
    /// 士气检查，high为true时检查正士气，为false时检查负士气
    /// </summary>
    public static bool MoraleCheck(ICharacter cha, bool high) {
        var any = cha.StatesContainer.Any(state => state.Coma());
        if (any)
            return false;

        float morale = cha.GetProperty(GameProperty.morale);
        // Only morale of the checked sign rolls, and a coma state blocks the roll entirely. The
        // chance is |morale × morale_rate|, so morale 4 with a rate of 0.05 succeeds when the roll
        // is below 0.2.
        if (high && morale > 0 || !high && morale < 0) {
            float rate = UnityEngine.Random.Range(0f, 1f);
            if (rate < Mathf.Abs(morale * ParameterConfig.Data.morale_rate)) {
                var go = SuperResource.GetInstance(ParameterConfig.Data.morale_effect[high ? 0 : 1]);
                SuperTool.SetParentAndZero(cha.GetTransform, go.transform);
                return true;
            }
            return false;
        }
        return false;
    }
}

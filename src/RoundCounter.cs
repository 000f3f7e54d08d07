/*
 * Acts as a non-character entry in the turn queue that marks each round. Its recorder is built
 * lazily with no character and gains roundCount, which is 5, per tick. When activated it waits 0.7
 * seconds and passes the turn back to RoundManager. When deactivated it subtracts another 100 from
 * its record, increments counter and posts RoundPass with the new count.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 回合计数器
/// </summary>
public class RoundCounter : SingleObject<RoundCounter>, IRounder {
    /// <summary>
    /// 已经执行过几轮了
    /// </summary>
    public int counter;

    protected override void Init() {
    }

    private RoundRecorder rr;
    public RoundRecorder Recorder {
        get {
            return rr ?? (rr = new RoundRecorder(null) {
                On_SetActive = (b) => {
                    if (b) {    
                        SuperTimer.CoroutineStart(WaitPass(), this);
                    }
                    else {
                        rr.Add_Act_Value(-RoundManager.RounderCount);
                        counter++;
                        MessengerCenter<int>.Post(MSG_RoundCounter.RoundPass,counter);
                    }
                },
                GetTurnAdd = () => roundCount
            });
        }
    }

    /// <summary>
    /// 等待过渡时间后调用RoundManager的行动跳过
    /// </summary>
    private IEnumerator WaitPass() {
        yield return SuperTimer.WaitTime(0.7f);
        SingleObject<RoundManager>.Instance.RoundPass(this);
    }

    /// <summary>
    /// 每回合加速值
    /// </summary>
    private int roundCount = 5;
}

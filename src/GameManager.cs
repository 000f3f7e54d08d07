/*
 * Keeps one scene-persistent manager. Init takes the BmobUnity component from the same object and
 * pushes the frame-rate and FPS-display settings to SuperTimer. On resume from a pause, it asks
 * GameStateManager to resync time, but only once SuperTimer has a date set.
 */
using cn.bmob.api;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using cn.bmob.json;

/// <summary>
/// 负责游戏唯一的单例类
/// 功能：
/// 该类无法手动实例化，有且只有一个全局贯穿场景的实例
/// </summary>
public class GameManager: SingleGameObject<GameManager>
{
	#region -- 公开变量 --

	[HideInInspector]
	public BmobUnity bmob;

	public string keyVersion;

	/// <summary>
	/// 是否是迷雾时钟过来的
	/// </summary>
	[HideInInspector]
	public bool Haze;

    /// <summary>
    /// 对下一次开始的倒计时产生影响
    /// </summary>
    [Range(0, 1000)]
    public int timeDelay;

    [Range(0, 9999)]
    public int money;

    public bool testControl;

    public int saveIndex;

    public bool showFps = true;

    public int targetFrame = 30;

    #endregion

    protected override void Init()
	{
		bmob = this.GetComponent<BmobUnity>();

        // Init is the only place in this class that passes targetFrame and showFps to SuperTimer.
        SuperTimer.FpsSet(targetFrame,showFps);
		DontDestroyOnLoad(this);
	}

    private void OnApplicationPause(bool pauseStatus)
    {
        //暂停游戏时不进行计时的变化
        if (pauseStatus==false&& SuperTimer.IsSetDate)
        {
            GameStateManager.TimeSync(false);
        }
    }
}

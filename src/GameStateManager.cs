/*
 * Drives scene changes and the one-time startup sequence. Switch first shows loadSceneName if set,
 * then waits for configs and resources, hooks error tips and syncs world time. On the first run
 * only, it settles the account. With a keyVersion, it logs in with the device id, or spends an
 * ActiveCode slot and registers, and wipes and reseeds local data when the save version changed or
 * the account is new. Without one, it checks a local save version in PlayerPrefs. Bmob callbacks
 * are bridged to coroutines through flags polled with WaitUntil. Failures route through
 * BackAndTip, which returns to the start scene and rearms the one-time sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using cn.bmob.api;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.exception;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;

public static class GameStateManager
{
    /// <summary>
    /// True until a Switch passes the account step; _BackAndTip sets it back so the next Switch
    /// repeats that step.
    /// </summary>
    static bool _once = true;
    //加载场景
    public static string loadSceneName;
    public static LanguageConfig.LanguageType languageType;
    //当前场景
    public static string activeScene;
    //读取存档
    static bool _newSave;

    /// <summary>
    /// action, when given, is attached to the target scene load's completed event. activeScene is
    /// updated only after that load finishes.
    /// </summary>
    public static IEnumerator Switch(string sceneName, Action<AsyncOperation> action = null)
    {
        // When set, this scene is loaded synchronously before configs and resources load, and
        // activeScene points at it meanwhile.
        if (!string.IsNullOrEmpty(loadSceneName))
        {
            Resources.UnloadUnusedAssets();
            activeScene = loadSceneName;
            SceneManager.LoadScene(loadSceneName);
            GC.Collect();
        }
        //加载配置
        if (!SuperConfig.IsDone)
        {
            SuperConfig.LoadAsync(null);
            yield return SuperTimer.WaitUntil(o => SuperConfig.IsDone);
            // The chosen language is applied only after configs finish loading, and only on the
            // switch that loaded them.
            LanguageConfig.languageType = languageType;
        }
        //加载资源信息
        if (!SuperResource.IsDone)
        {
            SuperResource.LoadAsync();
            yield return SuperTimer.WaitUntil(o => SuperResource.IsDone);
        }
        // Subscribed once, however many switches run.
        SuperTimer.OnError -= ErrorTip;
        SuperTimer.OnError += ErrorTip;

        //登录时间
        yield return LoadWorldTime();
        if (_once)
        {
            _once = false;
            if (!string.IsNullOrEmpty(SingleGameObject<GameManager>.Instance.keyVersion))
            {
                bool goOn = false;
                bool success = false;
                bool firstSignup = false;
                bool err = false;
                //登录
                GameUser user = null;
                // The device id serves as both username and password, so each device maps to one
                // account.
                SingleGameObject<GameManager>.Instance.bmob.Login<GameUser>(SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier, delegate (GameUser resp, BmobException exception)
                {
                    if (exception == null)
                    {
                        success = true;
                        user = resp;

                        if (SingleGameObject<GameManager>.Instance.saveIndex != resp.saveVersion.Get())
                        {
                            //清档
                            _newSave = true;
                        }
                    }
                    else
                    {
                        success = false;
                        Debug.Log("登录失败, 失败原因为： " + exception.Message);
                        // A message starting with 503 ends startup through BackAndTip. Other
                        // failures, including 404, leave success false and fall through to
                        // registration.
                        if (exception.Message.Substring(0, 3) == "503")
                        {
                            err = true;
                        }
                        else if(exception.Message.Substring(0, 3) == "404")
                        {
                            Debug.Log("没有注册！");
                        }
                    }
                    goOn = true;
                    return;
                });

                yield return SuperTimer.WaitUntil(o => goOn);
                if (err)
                {
                    BackAndTip("tip_cannot_get_date");
                    yield break;
                }

                // goOn is cleared before the update so the next wait blocks until its callback
                // runs.
                if (success)
                {
                    goOn = false;
                    //回写时间
                    user.lastLogin = SuperTimer.Now;
                    user.saveVersion = SingleGameObject<GameManager>.Instance.saveIndex;
                    SingleGameObject<GameManager>.Instance.bmob.UpdateUser(user.objectId, user, user.sessionToken, delegate (UpdateCallbackData resp, BmobException exception)
                    {
                        err = exception != null;
                        goOn = true;
                    });
                }

                // When login failed, goOn is still true from the login callback, so this wait
                // passes at once.
                yield return SuperTimer.WaitUntil(o => goOn);
                if (err)
                {
                    Debug.Log("登陆时间回写失败！");
                    BackAndTip("tip_cannot_get_date");
                    yield break;
                }
                //查询版本信息
                ActiveCode activeCode = null;
                // Registration requires exactly one ActiveCode row for this keyVersion. No row or
                // several rows leave activeCode null and end startup.
                if (!success)
                {
                    goOn = false;
                    BmobQuery query = new BmobQuery();
                    query.WhereEqualTo("keyVersion", SingleGameObject<GameManager>.Instance.keyVersion);
                    SingleGameObject<GameManager>.Instance.bmob.Find<ActiveCode>("ActiveCode", query, delegate (QueryCallbackData<ActiveCode> resp, BmobException exception)
                    {
                        if (exception == null && resp.results.Count > 0)
                        {
                            var l = resp.results;
                            if (l.Count > 1)
                            {
                                Debug.Log("版本重复");
                                BackAndTip("tip_version_lll");
                            }
                            else
                            {
                                activeCode = l[0];
                            }
                        }
                        else
                        {
                            if (exception != null)
                            {
                                Debug.Log("查询失败, 失败原因为： " + exception.Message);
                            }
                            else
                            {
                                Debug.Log("查询失败, 没有该版本的记录：" + SingleGameObject<GameManager>.Instance.keyVersion);
                            }
                            //没有找到这个版本
                            BackAndTip("tip_version_lll");
                        }
                        goOn = true;
                        return;
                    });
                    yield return SuperTimer.WaitUntil(o => goOn);

                    bool getKeySuccess = false;
                    if (activeCode != null)
                    {
                        // Each registration spends one unit of the row's count and writes it back,
                        // so a count of 3 becomes 2. A count of 0 blocks registration.
                        if (activeCode.count.Get() > 0)
                        {
                            goOn = false;
                            activeCode.count = activeCode.count.Get() - 1;
                            SingleGameObject<GameManager>.Instance.bmob.Update("ActiveCode", activeCode.objectId, activeCode, delegate (UpdateCallbackData resp, BmobException exception)
                            {
                                if (exception == null)
                                {
                                    getKeySuccess = true;
                                }
                                else
                                {
                                    BackAndTip("tip_cannot_get_date");
                                    Debug.Log("回写key失败");
                                    getKeySuccess = false;
                                }
                                goOn = true;
                                return;
                            });
                            yield return SuperTimer.WaitUntil(o => goOn);
                            if (!getKeySuccess)
                            {
                                yield break;
                            }
                        }
                        else
                        {
                            //注册已经达到最大
                            Debug.Log("版本注册数量已经达到最大");
                            BackAndTip("tip_version_lll");
                            yield break;
                        }
                    }
                    else
                    {
                        yield break;
                    }
                }
                //注册
                if (!success)
                {
                    goOn = false;
                    user = new GameUser
                    {
                        username = SystemInfo.deviceUniqueIdentifier,
                        password = SystemInfo.deviceUniqueIdentifier,
                        saveVersion = SingleGameObject<GameManager>.Instance.saveIndex,
                        keyVersion = SingleGameObject<GameManager>.Instance.keyVersion,
                        lastLogin = SuperTimer.Now
                    };
                    SingleGameObject<GameManager>.Instance.bmob.Signup<GameUser>(user, delegate (GameUser resp, BmobException exception)
                        {
                            if (exception == null)
                            {
                                success = true;
                                firstSignup = true;
                            }
                            else
                            {
                                Debug.Log("注册失败, 失败原因为： " + exception.Message);
                                BackAndTip("tip_cannot_get_date");
                                success = false;
                            }
                            goOn = true;
                            return;
                        });
                }
                yield return SuperTimer.WaitUntil(o => goOn);
                if (!success)
                {
                    yield break;
                }
                yield return SuperTimer.WaitUntil(o => goOn);
                if (!success)
                {
                    yield break;
                }
                // A changed save version or a first signup wipes PlayerPrefs, waits a frame and
                // seeds DataWare. Otherwise seeding happens only when DataWare found no save.
                if (_newSave || firstSignup)
                {
                    //清档
                    PlayerPrefs.DeleteAll();
                    yield return SuperTimer.WaitFrame(1);
                    DataWare.InitData();
                }
                else
                {
                    if (DataWare.empty)
                    {
                        DataWare.InitData();
                    }
                }
            }
            else
            {
                // Offline path: the save version is tracked in PlayerPrefs instead, and a mismatch
                // wipes all prefs before the new version is stored.
                if (PlayerPrefs.GetInt("saveVersion") != SingleGameObject<GameManager>.Instance.saveIndex)
                {
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.SetInt("saveVersion", SingleGameObject<GameManager>.Instance.saveIndex);
                }
                yield return SuperTimer.WaitFrame(1);
                if (DataWare.empty)
                {
                    DataWare.InitData();
                }
            }
            //成功进入游戏 登录天数加1
            int log = PlayerPrefs.GetInt("LogCount");
            PlayerPrefs.SetInt("LogCount", log + 1);
        }
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        if (action != null)
        {
            async.completed += action;
        }
        yield return SuperTimer.WaitUntil(o => async.isDone);
        activeScene = sceneName;
    }

    /// <summary>
    /// Stops any running sync tagged "home" before starting a new one, so at most one runs at a
    /// time.
    /// </summary>
    public static void TimeSync(bool forceQuit = false)
    {
        SuperTimer.CoroutineStop("home", CoroutineStopMode.Normal);
        SuperTimer.CoroutineStart(LoadWorldTime(forceQuit), "home");
    }

    /// <summary>
    /// 加载时间（强行登录）
    /// </summary>
    static IEnumerator LoadWorldTime(bool forceQuit = false)
    {
        bool success = false;
        //获取时间
        NetTime.StartGetTime(0, 5f);
        // NetTime.IsDone stays 0 while pending; only 1 counts as success here.
        yield return SuperTimer.WaitUntil(o => NetTime.IsDone != 0);
        if (NetTime.IsDone == 1)
        {
            success = true;
            SuperTimer.SynWorldTime(NetTime.CurrentTime.AddHours(SingleGameObject<GameManager>.Instance.timeDelay));
        }
        if (!success)
        {
            //备用链接
            NetTime.StartGetTime(1, 5f);
            yield return SuperTimer.WaitUntil(o => NetTime.IsDone != 0);
            if (NetTime.IsDone == 1)
            {
                success = true;
                SuperTimer.SynWorldTime(NetTime.CurrentTime.AddHours(SingleGameObject<GameManager>.Instance.timeDelay));
            }
        }
        if (!success && !string.IsNullOrEmpty(SingleGameObject<GameManager>.Instance.keyVersion))
        {
            bool wait = true;
            SingleGameObject<GameManager>.Instance.bmob.Timestamp(delegate (TimeStampCallbackData response, BmobException exception)
            {
                if (exception != null)
                {
                    success = false;
                }
                else
                {
                    success = true;
                    DateTime d = SuperTimer.Parse(response.datetime).AddHours(SingleGameObject<GameManager>.Instance.timeDelay);
                    SuperTimer.SynWorldTime(d);
                }
                wait = false;
                return;
            });
            yield return SuperTimer.WaitUntil(o => !wait);
        }
        if (!success)
        {
            if (forceQuit)
            {
                BackAndTip("tip_cannot_get_date");
            }
            else
            {
                //使用本地时间初始化全局时间
                SuperTimer.SynWorldTime(System.DateTime.Now.AddHours(SingleGameObject<GameManager>.Instance.timeDelay));
            }
        }
    }

    /// <summary>
    /// Shows each SuperTimer error message as a green tip.
    /// </summary>
    static void ErrorTip(SuperTimer.ErrorLog log)
    {
        SingleGameObject<Tip>.Instance.Tips(log.message, Color.green, 0.3f);
    }

    static void BackAndTip(string k)
    {
        SuperTimer.CoroutineStart(_BackAndTip(k), "BackAndTip");
    }

    /// <summary>
    /// Rearms the startup sequence, loads the start scene and shows tip k only after that load
    /// completes, then stops any running time sync.
    /// </summary>
    static IEnumerator _BackAndTip(string k)
    {
        _once = true;
        AsyncOperation t = SceneManager.LoadSceneAsync("start");
        yield return SuperTimer.WaitUntil(o => t.isDone);
        SingleGameObject<Tip>.Instance.Tips(k);
        SuperTimer.CoroutineStop("home", CoroutineStopMode.Normal);
    }
}

/// <summary>
/// Bmob user with three extra fields, written and read under the same names.
/// </summary>
public class GameUser : BmobUser
{
    public BmobInt saveVersion { get; set; }
    public string keyVersion { get; set; }
    public BmobDate lastLogin { get; set; }

    public override void write(BmobOutput output, bool all)
    {
        base.write(output, all);
        output.Put("saveVersion", saveVersion);
        output.Put("keyVersion", keyVersion);
        output.Put("lastLogin", lastLogin);

    }
    public override void readFields(BmobInput input)
    {
        base.readFields(input);
        this.saveVersion = input.getInt("saveVersion");
        this.keyVersion = input.getString("keyVersion");
        this.lastLogin = input.getDate("lastLogin");
    }
}

/// <summary>
/// write sends only count, so updates to a row change its remaining count and nothing else.
/// </summary>
public class ActiveCode : BmobTable
{
    public string keyVersion { get; set; }

    public BmobInt count { get; set; }

    public override void readFields(BmobInput input)
    {
        base.readFields(input);
        this.keyVersion = input.getString("keyVersion");
        this.count = input.getInt("count");
    }

    public override void write(BmobOutput output, bool all)
    {
        base.write(output, all);
        output.Put("count", count);
    }
}

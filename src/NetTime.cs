/*
 * Fetches the current time from one of two web sources and reports progress through the IsDone and
 * CurrentTime properties, which callers poll. StartGetTime resets state and launches two named
 * SuperTimer coroutines that race each other: Get downloads and parses the reply, while
 * TimeOutCheck waits the given seconds. Whichever finishes first stops the other by name, so
 * IsDone ends as exactly one of success, error or timeout. The request object is shared between
 * the two through a static field.
 */
using System.Collections;
using UnityEngine;
using System.Xml;

public static class NetTime
{
    private const string TimeUrl0 = "http://www.time.ac.cn/timeflash.asp?user=flash";
    private const string TimeUrl1 = "http://cgi.im.qq.com/cgi-bin/cgi_svrtime";

    private static int index; // url index

    private static WWW _www;

    public static int IsDone { get; private set; } // 0 待机 1 获取成功 2 超时 3 获取错误
    public static System.DateTime CurrentTime { get; private set; } // 当前时间

    /// <summary>
    /// 开始获取时间
    /// </summary>
    public static void StartGetTime(int urlIndex = 0, float timeOut = 5)
    {
        // Kept in a static field so the timeout warning can report which source was tried.
        index = urlIndex;

        // 停止之前流程
        SuperTimer.CoroutineStop("NetTime_GetTime");
        // Both earlier coroutines are stopped before IsDone is reset, so a run left over from a
        // previous call cannot later write IsDone or CurrentTime.
        SuperTimer.CoroutineStop("NetTime_TimeOutCheck");

        IsDone = 0;

        SuperTimer.CoroutineStart(Get(urlIndex), "NetTime_GetTime");
        SuperTimer.CoroutineStart(TimeOutCheck(timeOut), "NetTime_TimeOutCheck");
    }

    /// <summary>
    /// 超时判断
    /// </summary>
    private static IEnumerator TimeOutCheck(float timeOut)
    {
        yield return SuperTimer.WaitTime(timeOut);

        // A non-zero IsDone means Get already finished, so a late timeout leaves its result alone.
        if (IsDone == 0)
        {
            SuperTimer.CoroutineStop("NetTime_GetTime");

            Debug.LogWarning(string.Format("获取时间{0}超时！", index));
            IsDone = 2;

            _www.Dispose();
        }
    }

    /// <summary>
    /// 获得当前网络时间
    /// </summary>
    private static IEnumerator Get(int index)
    {
        string url = string.Empty;
        // Any index other than 0 or 1 leaves the url empty.
        if (index == 0)
        {
            url = TimeUrl0;
        }
        else if (index == 1)
        {
            url = TimeUrl1;
        }

        _www = new WWW(url);
        yield return SuperTimer.WaitUntil(o => { return _www.isDone; });

        // 时间请求状态判断
        if (!string.IsNullOrEmpty(_www.error))
        {
            Debug.LogWarning(string.Format("时间{0}获取错误：{1}", index, _www.error));
            IsDone = 3;
        }
        else
        {
            // Success is set only once the reply is read; a reply that fails to parse ends the
            // coroutine here, and the timeout check ends the request.
            if (index == 0)
            {
                CurrentTime = ParseXml(_www.text);
            }
            else if (index == 1)
            {
                CurrentTime = SuperTimer.Parse(_www.text);
            }
            IsDone = 1;
        }

        // After this point the timeout coroutine must not run on, or it would overwrite a finished
        // result with 2.
        _www.Dispose();

        // 停止超时判断
        SuperTimer.CoroutineStop("NetTime_TimeOutCheck");

    }

    /// <summary>
    /// 解析时间XML格式
    /// </summary>
    private static System.DateTime ParseXml(string xml)
    {
        XmlDocument xd = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities named in the reply.
        xd.XmlResolver = null;
        xd.LoadXml(xml);
        XmlElement root = xd.DocumentElement;
        XmlNodeList nodeTimes = root.SelectNodes("/ntsc/time");

        int year = 0, month = 0, day = 0, hour = 0, minutes = 0, seconds = 0;

        // If several time elements match, values from later ones overwrite earlier ones.
        foreach (XmlElement item in nodeTimes)
        {
            foreach (XmlElement itemChild in item.ChildNodes)
            {
                if (itemChild.Name == "year")
                {
                    year = int.Parse(itemChild.InnerText);
                }
                if (itemChild.Name == "month")
                {
                    month = int.Parse(itemChild.InnerText);
                }
                if (itemChild.Name == "day")
                {
                    day = int.Parse(itemChild.InnerText);
                }
                if (itemChild.Name == "hour")
                {
                    hour = int.Parse(itemChild.InnerText);
                }
                if (itemChild.Name == "minite")
                {
                    minutes = int.Parse(itemChild.InnerText);
                }
                if (itemChild.Name == "second")
                {
                    seconds = int.Parse(itemChild.InnerText);
                }
            }
        }

        // Any field absent from the reply stays 0, and a month or day of 0 makes this constructor
        // throw ArgumentOutOfRangeException.
        System.DateTime dt = new System.DateTime(year, month, day, hour, minutes, seconds);
        return dt;
    }
}

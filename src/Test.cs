/*
 * Test behaviour: sets the Bmob debug level to trace and keeps this object's BmobUnity component
 * in a static field. It then starts a network time request and logs the time once NetTime.IsDone
 * is non-zero.
 */
using UnityEngine;
using System.Collections;
using cn.bmob.api;
using cn.bmob.response;
using cn.bmob.io;
using cn.bmob.tools;

public class Test : MonoBehaviour
{

    string keyVersion;
    static BmobUnity Bmob;
    public EnableLogger t1;

    void Awake()
    {
        BmobDebug.level = BmobDebug.Level.TRACE;
        Bmob = base.gameObject.GetComponent<BmobUnity>();
    }
    // Use this for initialization
    void Start()
    {
        SuperTimer.CoroutineStart(PrintNetTime(), this);
    }

    IEnumerator PrintNetTime()
    {
        NetTime.StartGetTime();
        yield return SuperTimer.WaitUntil((o) => NetTime.IsDone != 0);
        Debug.Log(NetTime.CurrentTime);
    }



    // Update is called once per frame
    void Update()
    {

    }

}

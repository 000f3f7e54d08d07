/*
 * Displays a text announcement with a background sized to fit it. On start it shows the cached
 * text from PlayerPrefs "feihua" right away. In parallel it queries the LoginNotice table for rows
 * whose ActCount is at most the player's LogCount. Matching rows are sorted by ActCount, joined
 * one per line, cached back into "feihua" and redisplayed. Both coroutines are stopped when the
 * object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using cn.bmob.io;
using cn.bmob.response;

public class Feihua : MonoBehaviour
{
    public Text tx;
    public Image bg;
    ContentSizeFitter csf;

    void Start()
    {
        //每次显示更新文字
        SuperTimer.CoroutineStart(UpdateContent(), "公告");
        //查云数据
        SuperTimer.CoroutineStart(TextCheck(), this);
    }

    void OnDestroy()
    {
        SuperTimer.CoroutineStop("公告", CoroutineStopMode.Normal);
        SuperTimer.CoroutineStop(this, CoroutineStopMode.Normal);
    }

    /// <summary>
    /// The fitter is enabled for two frames so the text rect can resize, then disabled. The
    /// background is hidden when the text is blank; otherwise it is set to the text size plus 20 on
    /// each axis, so a 200×40 text gets a 220×60 background.
    /// </summary>
    IEnumerator UpdateContent()
    {
        if (tx == null)
        {
            yield break;
        }
        if (csf == null)
        {
            csf = tx.GetComponent<ContentSizeFitter>();
        }
        csf.enabled = true;
        tx.text = PlayerPrefs.GetString("feihua");
        yield return SuperTimer.WaitFrame(2);
        csf.enabled = false;
        bg.enabled = !string.IsNullOrEmpty(tx.text.Trim());
        ((RectTransform)bg.transform).sizeDelta = ((RectTransform)tx.transform).sizeDelta + new Vector2(20, 20);
    }

    IEnumerator TextCheck()
    {
        // goOn is set by the Bmob callback in every case, which lets the coroutine wait for the
        // reply. outData stays null on error or an empty result, keeping the cached text.
        List<LoginNotice> outData = null;
        cn.bmob.io.BmobQuery query = new cn.bmob.io.BmobQuery();
        query.WhereLessThanOrEqualTo("ActCount", PlayerPrefs.GetInt("LogCount"));
        bool goOn = false;
        SingleGameObject<GameManager>.Instance.bmob.Find<LoginNotice>("LoginNotice", query, delegate (QueryCallbackData<LoginNotice> resp, cn.bmob.exception.BmobException exception)
        {
            if (exception == null && resp.results.Count > 0)
            {
                outData = resp.results;
            }
            else
            {
                Debug.LogWarning("Announce Err");
            }
            goOn = true;
            return;

        });

        yield return SuperTimer.WaitUntil(o => goOn);
        if (outData == null)
        {
            yield break;
        }
        // Ascending ActCount order, so notices unlocked by fewer logins appear first.
        outData.Sort((l, r) => {
            if (l.ActCount.Get() < r.ActCount.Get())
            {
                return -1;
            }
            if (l.ActCount.Get() > r.ActCount.Get())
            {
                return 1;
            }
            return 0;
        });
        StringBuilder sb = new StringBuilder();
        foreach (var t in outData)
        {
            sb.Append(t.Content);
            sb.Append("\n");
        }
        PlayerPrefs.SetString("feihua", sb.ToString());
        // The display coroutine started in Start is stopped before UpdateContent runs inline, so
        // two runs never toggle the same fitter.
        SuperTimer.CoroutineStop("公告", CoroutineStopMode.Normal);
        //重启显示内容协程
        yield return UpdateContent();
    }
}

/// <summary>
/// Bmob row mapping for a notice: its text and the login count it requires.
/// </summary>
public class LoginNotice: BmobTable
{
    public string Content { get; set; }
    public BmobInt ActCount { get; set; }
    public override void readFields(BmobInput input)
    {
        base.readFields(input);
        this.Content = input.getString("Content");
        this.ActCount = input.getInt("ActCount");
    }
}

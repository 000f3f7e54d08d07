/*
 * Once SuperConfig reports it is loaded, looks up key in LanguageConfig and writes the result into
 * every Text in the array; it does nothing if the array is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自动从config读取内容
/// </summary>
public class TxtKey : MonoBehaviour
{
    public string key;
    public Text[] text;
    private IEnumerator Start()
    {
        //等待数据加载成功
        if (!SuperConfig.IsDone)
            yield return new WaitUntil(() => SuperConfig.IsDone);

        string temp = LanguageConfig.GetContent(key);
        //覆盖文字
        if (text == null)
            yield break;
        foreach (var itm in text)
        {
            itm.text = temp;
        }
    }

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 回合计数器图标
/// </summary>
public class CounterIcon : MonoBehaviour
{
    public Text text;

    /// <summary>
    /// 静态成员，用于预测
    /// </summary>
    public static int counterText;

    void Awake()
    {
        // Each icon takes the next round number from the shared static, so Prediction resets it
        // before icons are built.
        text.text = string.Format("第{0}回合",counterText++);
    }
}

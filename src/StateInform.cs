/*
 * Preview of one state: a background colored for buff or debuff, its icon placed under each
 * anchor, and its description. Non-permanent states spin their icons about z at 50 degrees per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 状态信息预览界面
/// </summary>
public class StateInform : MonoBehaviour
{
    public Color[] debuffAndBuffColor;
    public Transform[] leftAndRightPos;
    public Transform[] routateIcon;
    public Image bg;
    public Text text;
    bool routate;
    Vector3 angle;
    float speed = 50;



    public void Init(State state)
    {
        // Index 0 holds the beneficial color and index 1 the other.
        bg.color = debuffAndBuffColor[state.config.beneficial ? 0 : 1];
        routate = !state.Permanet;
        foreach (var it in leftAndRightPos)
        {
            var tem = it.childCount;
            // Earlier icons are cleared, so a reused entry shows one icon per anchor.
            for (int i = 0; i < tem; i++)
            {
                Destroy(it.GetChild(i).gameObject);
            }
            var ins = SuperResource.GetInstance(state.config.icon);
            SuperTool.SetParentAndZero(it, ins.transform);
        }
        text.text = state.Descript;
    }

    private void Update()
    {
        if (routate)
        {
            angle.z = speed * SuperTimer.DeltaTime;
            foreach (var it in routateIcon)
            {
                it.Rotate(angle);
            }
        }
    }
}

/*
 * Header for one suit. Init sets the suit name, then appends one 套件 row for each counted piece,
 * followed by a grey row for each suit piece not yet counted, all as children of this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuitTitle : MonoBehaviour
{
    #region -- 公开变量 --

    public Text title;

    #endregion

    public void Init(SuitInfrom infrom)
    {
        title.text = infrom.suitConfig.name.ToString();

        foreach ( var each in infrom.ActiveEquips )
        {
            var go = SuperResource.GetInstance("套件");
            go.GetComponentInChildren<Text>().text = each.config.name.ToString();
            SuperTool.SetParentAndZero(transform, go.transform);
        }

        foreach ( var each in infrom.UnActiveEquips )
        {
            var go = SuperResource.GetInstance("套件");
            var txt = go.GetComponentInChildren<Text>();
            txt.color = ColorConfig.GetColor("灰色");
            txt.text = each.name.ToString();
            SuperTool.SetParentAndZero(transform, go.transform);
        }
    }
}

/*
 * Fills a property panel with the name, a race row, and one PropertyPair row for each property in
 * showList whose value is not zero. One Init reads a live character and the other reads a hero
 * pool entry's data. Each row gets its showList index as its sort index, so the rows keep that
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 基本属性
/// </summary>
public class PropertyFrame : MonoBehaviour
{
    public GameProperty[] showList;
    public Text nameTxt;
    public Transform proPos;

    const string race = "race";
    const string propertyPair = "propertyPair";



    public void Init(ICharacter cha)
    {
        nameTxt.text = cha.Name;

        SuperTool.ClearChild(proPos);
        var tem = SuperResource.GetInstance(race);
        SuperTool.SetParentAndZero(proPos, tem.transform);
        RacePair rp = tem.GetComponent<RacePair>();
        rp.Init(cha.CharacterType);

        for (int i = 0; i < showList.Length; i++)
        {
            // hp and mp rows appear only when the maximum is non-zero, and then show current over
            // maximum cut to integers: nhp 75.6 and hp 120 give "75/120".
            var value = cha.GetProperty(showList[i], true);
            if (value != 0)
            {
                var go = SuperResource.GetInstance(propertyPair);
                SuperTool.SetParentAndZero(proPos, go.transform);
                PropertyPair pp = go.GetComponent<PropertyPair>();
                string p_name = Property.GetProStr(showList[i]);
                string p_value;
                if (showList[i] == GameProperty.hp)
                {
                    p_value = string.Format("{0}/{1}", (int)cha.GetProperty(GameProperty.nhp, true), (int)cha.GetProperty(GameProperty.hp, true));
                }
                else if (showList[i] == GameProperty.mp)
                {
                    p_value = string.Format("{0}/{1}", (int)cha.GetProperty(GameProperty.nmp, true), (int)cha.GetProperty(GameProperty.mp, true));
                }
                else
                {
                    // Values of magnitude 1 or more show as whole numbers cut toward zero, so 12.7
                    // shows 12. Smaller ones show as percentages: 0.15 shows "15%" and -0.2 shows
                    // "-20%".
                    if (value >= 1 || value <= -1)
                    {
                        p_value = ((int)value).ToString("####");
                    }
                    else
                    {
                        p_value = (value * 100).ToString("####'%'");
                    }
                }

                pp.Init(p_name, p_value, i);
            }
        }
    }

    /// <summary>
    /// 专门为英雄池而写的
    /// </summary>
    public void Init(HeroData data)
    {
        nameTxt.text = data.config.hero_name.ToString();

        SuperTool.ClearChild(proPos);
        var tem = SuperResource.GetInstance(race);
        SuperTool.SetParentWithLocal(proPos, tem.transform);
        RacePair rp = tem.GetComponent<RacePair>();
        rp.Init(data.config.hero_type);

        for (int i = 0; i < showList.Length; i++)
        {
            // Base value plus equipment value, scaled by the equipment percentage: 100 and 20 with
            // 0.1 give 132. This overload has no current-over-maximum form.
            var value = (data.actProperty[showList[i]] + data.eqpProperty[showList[i]]) * (1 + data.eqpPropertyPercent[showList[i]]);
            if (value != 0)
            {
                var go = SuperResource.GetInstance(propertyPair);
                SuperTool.SetParentWithLocal(proPos, go.transform);
                PropertyPair pp = go.GetComponent<PropertyPair>();
                string p_name = Property.GetProStr(showList[i]);
                string p_value;
                if (value >= 1 || value <= -1)
                {
                    p_value = ((int)value).ToString("####");
                }
                else
                {
                    p_value = (value * 100).ToString("####'%'");
                }

                pp.Init(p_name, p_value, i);
            }
        }
    }
}

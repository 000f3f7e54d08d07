/*
 * Detail card with an icon, a name and a description, filled from an Item, an ItemConfig or a
 * PharmacyConfig. Each Init clears the icon holder and places a new instance of the configured
 * icon. For an Item, the description lists each stat with its rolled value and the min~max range
 * of its row. A click posts MSG_Home.ItemClick with the stored item.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于显示道具详细信息的界面
/// </summary>
public class ItemGoWithInfrom : MonoBehaviour
{
    #region -- 公开变量 --

    /// <summary>
    /// 详写道具的预置体中需要引用的各项变量
    /// </summary>
    public Transform icon;

    public Text nameTxt;

    public Text desTxt;

    private Item item;

    #endregion

    public bool isEqp;

    /// <summary>
    /// 初始化,Item需要从外部传入
    /// </summary>
    /// <param name="item"></param>
    public void Init(Item item, bool isEqp = false)
    {
        this.item = item;
        this.isEqp = isEqp;
        //清空图标留白放入新图标
        SuperTool.ClearChild(icon);
        GameObject go = SuperResource.GetInstance(item.config.icon);

        // When isEqp is set, a small grey localized tag (text_eqping) follows the name.
        nameTxt.text = $"{item.config.name}<size=20><color=#8E8E8EFF>{(isEqp?LanguageConfig.GetContent("text_eqping"):string.Empty)}</color></size>";

        SuperTool.SetParentAndZero(icon, go.transform);

        StringBuilder sb=new StringBuilder();
        int index = 0;
        foreach ( var each in item.property )
        {
            sb.Append(Property.GetProStr(each.Key));
            // A negative value prints its own minus sign.
            sb.Append(each.Value >= 0 ? "+" : string.Empty);
            // Ranges are looked up by position: the n-th entry enumerated from property is paired
            // with stat n of the saved row. A stat of 7 rolled in 5~10 prints as the stat's name,
            // then "+7 (5~10)".
            int min = item.config.arg_int_between[item.saver.randomIndex,index,0];
            int max = item.config.arg_int_between[item.saver.randomIndex,index,1];
            index++;
            sb.Append(each.Value);
            sb.Append($"<size=17><color=#A1A1A1FF> ({min}~{max})</color></size>");
            sb.Append("\n");
        }
        string result = sb.ToString();
        // Trims the trailing newline; an item with no stats leaves the text empty.
        if ( result.Length > 0 )
            result = result.Substring(0, result.Length - 1);

        desTxt.text = result;
    }

    /// <summary>
    /// 使用道具配置文件初始化
    /// </summary>
    /// <param name="itemConfig"></param>
    public void Init(ItemConfig itemConfig)
    {
        //清空图标留白放入新图标
        SuperTool.ClearChild(icon);
        GameObject go = SuperResource.GetInstance(itemConfig.icon);

        nameTxt.text = itemConfig.name.ToString();
        desTxt.text = itemConfig.des.ToString();

        SuperTool.SetParentAndZero(icon, go.transform);
    }

    /// <summary>
    /// 使用药剂师配置文件初始化
    /// </summary>
    /// <param name="pharmacyConfig"></param>
    public void Init(PharmacyConfig pharmacyConfig)
    {
        //清空图标留白放入新图标
        SuperTool.ClearChild(icon);
        GameObject go = SuperResource.GetInstance(pharmacyConfig.icon);

        nameTxt.text = pharmacyConfig.name.ToString();
        desTxt.text = pharmacyConfig.des.ToString();

        SuperTool.SetParentAndZero(icon, go.transform);
    }

    public void OnClick()
    {
        // Only Init(Item) sets item; after the config overloads it keeps its earlier value or
        // stays null.
        SuperTimer.PostMsg(MSG_Home.ItemClick, item);
    }
}

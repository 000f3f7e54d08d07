/*
 * Item config row: icon, localized name and description, level, sell price and type, plus template
 * arrays of properties and integer ranges.
 */
using LitJson;
using UnityEngine;

[ConfigInfo("/config_Item")]
public  class ItemConfig : ConfigDataBase  {
    public string icon { get; set; }
    public LanguageConfig name { get; set; } 
    public LanguageConfig des { get; set; }
    /// <summary>
    /// 等级
    /// </summary>
    public int lv { get; set; }
    /// <summary>
    /// 物品售价
    /// </summary>
    public int sell { get; set; }
    /// <summary>
    /// 物品类型
    /// </summary>
    public ItemType type { get; set; }

    //模板属性
    public SuperArrayValue<GameProperty> arg_property { get; set; }
    public SuperArrayValue<int> arg_int_between { get; set; }

}

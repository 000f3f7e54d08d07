using LitJson;
using UnityEngine;

/// <summary>
/// 装备词条配置
/// </summary>
[ConfigInfo("/config_EquipProperty")]
public  class EquipPropertyConfig : ConfigDataBase {
    /// <summary>
    /// 属性
    /// </summary>
    public SuperArrayValue<GameProperty> propertys { get; set; }
        /// <summary>
        /// 对应的属性值
        /// </summary>
    public SuperArrayValue<float> values { get; set; }
}

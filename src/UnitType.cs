/// <summary>
/// UnitSearch.unitType 的代码：1空地面 2角色 3怪物 4主角，其它不限制
/// </summary>
public static class UnitType
{
    /// <summary>
    /// 所有角色（英雄和怪物）
    /// </summary>
    public const int All = 2;
}

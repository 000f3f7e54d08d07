/// <summary>
/// IActiveSkill.TargetType 的代码，as ActiveSkill gives them: 1 for own side, 2 for the enemy.
/// </summary>
public static class ActiveSkillTargetType
{
    /// <summary>
    /// 对己方释放
    /// </summary>
    public const byte Self = 1;

    /// <summary>
    /// 对选中的敌人释放
    /// </summary>
    public const byte Selected = 2;
}

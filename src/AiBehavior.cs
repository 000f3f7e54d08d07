/*
 * One planned AI step: aiBehaviorType says whether it moves to moveToGrid, uses skill on target or
 * passes, and ToString labels it by type with the grid or skill it uses.
 */
using System.Text;

public class AiBehavior
{
    public AiBehaviorType aiBehaviorType;
    public MapGrid moveToGrid;
    public IActiveSkill skill;
    public ICharacter target;
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        switch (aiBehaviorType)
        {
            case AiBehaviorType.Move:
                sb.Append("移动行为：" + moveToGrid);
                break;
            case AiBehaviorType.UseSkill:
                sb.Append("技能行为：" + skill);
                break;
            case AiBehaviorType.Pass:
                sb.Append("pass行为");
                break;
        }
        return sb.ToString();
    }
}

using System;
using System.Collections.Generic;

using LitJson;

using UnityEngine;

/// <summary>
/// 表示一个地图，由不同的房间组成
/// </summary>
public class RoomConfig : ConfigDataBase {

    /// <summary>
    /// 房间坐标轴的长度
    /// </summary>
    public SuperArrayValue<int> size { get; set; }

    /// <summary>
    /// 方块的数量, 用来控制方块的随机生成
    /// 即随机点的间隔大小
    /// </summary>
    public SuperArrayValue<int> block_count { get; set; }

    /// <summary>
    /// 不可到达的格子
    /// </summary>
    public SuperArrayValue<string> emptys { get; set; }

    /// <summary>
    /// 阻碍英雄且不可到达的格子
    /// </summary>
    public SuperArrayValue<string> blocks { get; set; }

    /// <summary>
    /// 随机生成怪物阶段出现的怪物们
    /// </summary>
    public SuperArrayObj<MonsterGroupConfig> monster_groups { get; set; }

    /// <summary>
    /// 两个random怪物组之间随机格子的间隔
    /// </summary>
    public int monster_group_spacing { get; set; }

    /// <summary>
    /// monster怪物随机生成位置与英雄随机生成位置之间随机格子的间隔
    /// </summary>
    public int monster_to_hero_spacing { get; set; }

    /// <summary>
    /// 在回合数为round_rein时刷新怪兽
    /// </summary>
    public SuperArrayValue<int> round_rein { get; set; }

    /// <summary>
    /// 回合数怪兽
    /// </summary>
    public SuperArrayObj<MonsterGroupConfig> round_rein_monster { get; set; }

    /// <summary>
    /// 在杀死round_kill个怪时刷新怪兽
    /// </summary>
    public SuperArrayValue<int> kill_round { get; set; }

    /// <summary>
    /// 杀死怪兽
    /// </summary>
    public SuperArrayObj<MonsterGroupConfig> kill_rein_monster { get; set; }

    /// <summary>
    /// 剩余怪物数量
    /// </summary>
    public SuperArrayValue<int> left_monster_count { get; set; }

    /// <summary>
    /// 剩余怪物
    /// </summary>
    public SuperArrayObj<MonsterGroupConfig> left_monster_rein { get; set; }
}

/// <summary>
/// 怪物配置
/// </summary>
public class MonsterConfig : ConfigDataBase {

    /// <summary>
    /// 名称
    /// </summary>
    public LanguageConfig m_name { get; set; }

    /// <summary>
    /// 人物的face，genProxy也会用到face
    /// </summary>
    public string face { get; set; }

    /// <summary>
    /// 结算之后，使用的U面板类型
    /// </summary>
    public CharacterType monster_type { get; set; }

    /// <summary>
    /// 怪物属性生成比例
    /// </summary>
    public SuperArrayValue<float> property_scale { get; set; }

    /// <summary>
    /// AI配置
    /// </summary>
    public AiConfig ai { get; set; }

    /// <summary>
    /// 主动技能组
    /// </summary>
    public SuperArrayObj<ActiveSkillConfig> active_skills { get; set; }

    public SuperArrayObj<SummonSkillConfig> summon_skills { get; set; }

    /// <summary>
    /// 被动技能
    /// </summary>
    public SuperArrayObj<PassiveSkillConfig> passive_skills { get; set; }
}

/// <summary>
/// 一组怪物
/// </summary>
public class MonsterGroupConfig : ConfigDataBase {

    public SuperArrayObj<MonsterConfig> monserts { get; set; }

    /// <summary>
    /// 随机获取怪物
    /// </summary>
    /// <returns></returns>
    public List<MonsterConfig> GetMonsters() {
        // An index in [0, Count) is passed to ToList.
        int r = UnityEngine.Random.Range(0, monserts.Count());
        return monserts.ToList(r);
    }

}

public class PropertyTemplateConfig : ConfigDataBase {
    public SuperArrayValue<GameProperty> init_property { get; set; }

    public SuperArrayValue<float> init_value { get; set; }
}

public class ParameterConfig : ConfigDataBase {
    /// <summary>
    /// hero移动动画速度
    /// </summary>
    public float hero_move_speed { get; set; }

    /// <summary>
    /// monster移动动画速度
    /// </summary>
    public float monster_move_speed { get; set; }

    /// <summary>
    /// 行动条长度
    /// </summary>
    public int action_bar_lenght { get; set; }

    /// <summary>
    /// 传值转换间率
    /// </summary>
    public float transfer_magnification { get; set; }

    /// <summary>
    /// 闪避特效
    /// </summary>
    public string dodge_effect { get; set; }

    /// <summary>
    /// 暴击特效
    /// </summary>
    public string crit_effect { get; set; }

    /// <summary>
    /// Hero主动释放代价
    /// </summary>
    public SuperArrayValue<int> hero_active_cost { get; set; }

    /// <summary>
    /// 最大等级
    /// </summary>
    public int max_level { get; set; }

    /// <summary>
    ///获取sp的等级
    /// </summary>
    public SuperArrayValue<int> get_sp_level { get; set; }

    /// <summary>
    /// 昏迷状态
    /// </summary>
    public StateConfig coma_state { get; set; }

    /// <summary>
    /// 默认出现的英雄
    /// </summary>
    public SuperArrayObj<HeroConfig> init_hero { get; set; }

    /// <summary>
    /// 默认词条
    /// </summary>
    public SuperArrayObj<LanguageConfig> random_tip { get; set; }

    /// <summary>
    /// 士气满足条件所持有的状态
    /// </summary>
    public SuperArrayValue<string> morale_effect { get; set; }

    /// <summary>
    /// 每点士气提高的命中率
    /// </summary>
    public float morale_rate { get; set; }


    /// <summary>
    /// 免费重组
    /// </summary>
    public int active_reset { get; set; }

    /// <summary>
    /// 重组
    /// </summary>
    public int active_rebuilt { get; set; }

    /// <summary>
    /// 重组花费
    /// </summary>
    public SuperArrayValue<int> rebuilt_cost { get; set; }

    /// <summary>
    /// 一般值命中以上触发
    /// </summary>
    public SuperArrayValue<int> appoin_value { get; set; }

    /// <summary>
    /// Global parameters always live at id 1.
    /// </summary>
    public static ParameterConfig Data { get { return ConfigDataBase.GetData<ParameterConfig>(1); } }
}

/// <summary>
/// 某个距离对应的权重
/// </summary>
public class DistanceReferenceConfig : ConfigDataBase {

    /// <summary>
    /// 距离
    /// </summary>
    public int distance { get; set; }

    /// <summary>
    /// 敌对权重
    /// </summary>
    public float enemy_value { get; set; }

    /// <summary>
    /// 援助权重
    /// </summary>
    public float help_value { get; set; }

    public static float GetValue(int distance, bool isEnemy) {
        List<DistanceReferenceConfig> configs = GetDataList<DistanceReferenceConfig>();
        int index;
        // Scans from the end for the last entry whose distance is ≤ the given distance, so entries
        // must be sorted ascending. A distance below every entry leaves index at -1 and the lookup
        // throws.
        for (index = configs.Count - 1; index >= 0; --index) {
            int min = configs[index].distance;
            if (distance >= min){
                break;
            }
        }
        if (isEnemy) {
            return configs[index].enemy_value;
        } 
        return configs[index].help_value;
    }
}

/// <summary>
/// 某个hp百分比对应的权重
/// </summary>
public class HpReferenceConfig : ConfigDataBase {
    /// <summary>
    /// hp百分比
    /// </summary>
    public float hp_percent { get; set; }

    /// <summary>
    /// 敌对权重
    /// </summary>
    public float enemy_value { get; set; }

    /// <summary>
    /// 援助权重
    /// </summary>
    public float help_value { get; set; }

    public static float GetValue(float hpPercent, bool isEnemy) {
        List<HpReferenceConfig> configs = GetDataList<HpReferenceConfig>();
        int index;
        // Same rule as for distance: rows must be sorted ascending by hp_percent. An hp below the
        // first row gives index -1.
        for (index = configs.Count - 1; index >= 0; --index) {
            float min = configs[index].hp_percent;
            if (hpPercent >= min){
                break;
            }
        }
        if (isEnemy) {
            return configs[index].enemy_value;
        } 
        return configs[index].help_value;
    }
}

public class AiConfig : ConfigDataBase {
    /// <summary>
    /// 受到伤害时造成的仇恨加成比例
    /// </summary>
    public float damage_hate_weight { get; set; }

    /// <summary>
    /// 造成除伤害的治疗技能时(抽取100点生命值属性)增加的仇恨
    /// </summary>
    public float therapy_hate_weight { get; set; }

    /// <summary>
    /// 造成除伤害的治疗技能时(不抽取生命值属性)增加的仇恨
    /// </summary>
    public float therapy_hate_weight2 { get; set; }

    /// <summary>
    /// 与某一角色距离对应，敌对角色的权重
    /// </summary>
    public float enemy_dis_weight { get; set; }

    /// <summary>
    /// 某一角色hp百分比，敌对角色的权重
    /// </summary>
    public float enemy_hp_weight { get; set; }

    /// <summary>
    /// 与某一角色距离对应，友方角色的权重
    /// </summary>
    public float help_dis_weight { get; set; }

    /// <summary>
    /// 某一角色hp对应，友方角色的权重
    /// </summary>
    public float help_hp_weight { get; set; }

    /// <summary>
    /// 如果是近战角色
    /// </summary>
    public bool melle { get; set; }

    /// <summary>
    /// 与自身距离修正
    /// </summary>
    public float self_dis_fix { get; set; }

    /// <summary>
    /// 警惕范围
    /// </summary>
    public int alert_range { get; set; }

    /// <summary>
    /// 怪兽可行动回合数
    /// </summary>
    public int active_turn { get; set; }

    /// <summary>
    /// Hero可行动回合数
    /// </summary>
    public int hero_active_turn { get; set; }
}

public class LanguageConfig : ConfigDataBase {
    public static LanguageType languageType = LanguageType.Chinese;

    /// <summary>
    /// 中文
    /// </summary>
    public string chinese { get; set; }

    /// <summary>
    /// 英文
    /// </summary>
    public string english { get; set; }

    public override string ToString() {
        // The language is set for the whole process. An unknown value throws instead of falling
        // back.
        switch (languageType) {
            case LanguageType.Chinese:
                return chinese;
            case LanguageType.English:
                return english;
            default:
                throw new ArgumentException("不存在的语言");
        }
    }

    static Dictionary<string, int> hl;

    /// <summary>
    /// A missing key returns the key itself, and empty text returns empty. A literal \n in config
    /// text becomes a real newline.
    /// </summary>
    public static string GetContent(string key) {
        LanguageConfig lc = SuperConfig.GetData<LanguageConfig>(key, false);
        if (lc == null) {
            return key;
        }
        string content = lc.ToString();
        if (string.IsNullOrEmpty(content)) {
            return string.Empty;
        }
        return lc.ToString().Replace("\\n", "\n");
    }

    public static string EqpTypeStr(EqpType type) {
        switch (type) {
            case EqpType.Weapon:
                return GetContent("text_weapon");
            case EqpType.Helmet:
                return GetContent("text_helmet");
            case EqpType.Armor:
                return GetContent("text_armor");
            case EqpType.Jewelry:
                return GetContent("text_Jewelry");
            default:
                throw new ArgumentException();

        }
    }

    public static string HeroJobStr(HeroConfig hero) {
        // Only these job keys are mapped. Any other hero key throws.
        switch (hero.key) {
            case "圣骑士":
                return GetContent("hero_name_圣骑士");
            case "狂战":
                return GetContent("hero_name_狂战");
            case "剑圣":
                return GetContent("hero_name_剑圣");
            case "刺客":
                return GetContent("hero_name_刺客");
            case "无面者":
                return GetContent("hero_name_无面者");
            case "游侠":
                return GetContent("hero_name_游侠");
            case "秘法师":
                return GetContent("hero_name_秘法师");
            case "咒术师":
                return GetContent("hero_name_咒术师");
            case "召唤士":
                return GetContent("hero_name_召唤士");
            case "神官":
                return GetContent("hero_name_神官");
            case "先知":
                return GetContent("hero_name_先知");
            case "贤者":
                return GetContent("hero_name_贤者");
        }
        throw new ArgumentException();
    }

    public static string PropertyStr(string pro) {
        return GetContent(pro);
    }
    

    public enum LanguageType {
        Chinese,
        English,
    }
}

public class ActiveSkillConfig : ConfigDataBase {

    /// <summary>
    /// 技能名
    /// </summary>
    public LanguageConfig skill_name { get; set; }

    /// <summary>
    /// 技能描述
    /// </summary>
    public LanguageConfig skill_des { get; set; }

    /// <summary>
    /// 技能图标
    /// </summary>
    public string icon { get; set; }

    /// <summary>
    /// 行动条标记
    /// </summary>
    public string mark { get; set; }

    /// <summary>
    /// 施放技能时的特效
    /// </summary>
    public string effect_use { get; set; }

    /// <summary>
    /// 施法力时飞向目标的特效 已废弃
    /// </summary>
    public string effect_fly { get; set; }

    /// <summary>
    /// 目标被命中时的特效
    /// </summary>
    public string effect_hit { get; set; }

    /// <summary>
    /// 近战动画
    /// </summary>
    public bool melee { get; set; }

    /// <summary>
    /// 升级等级
    /// </summary>
    public int level { get; set; }

    /// <summary>
    /// 升级下一个技能
    /// </summary>
    public ActiveSkillConfig next_active_skill { get; set; }

    /// <summary>
    /// 升级修正器
    /// </summary>
    public SkillRankFixerConfig fixer { get; set; }

    /// <summary>
    /// 选取目标
    /// </summary>
    public SkillTargetSelect target_select { get; set; }

    /// <summary>
    /// 范围
    /// </summary>
    public SuperArrayValue<int> carry { get; set; }

    /// <summary>
    /// 目标数量
    /// </summary>
    public int target_count { get; set; }

    /// <summary>
    /// cd轮数
    /// </summary>
    public int cd { get; set; }

    public int gcd { get; set; }

    /// <summary>
    /// 施放需要的法力点，若不够则无法施法
    /// </summary>
    public int mana_cost { get; set; }

    /// <summary>
    /// 施放需要的行动点，若不够则无法施法
    /// </summary>
    public int action_cost { get; set; }

    /// <summary>
    /// 游戏内效果公式 例如：0, 5, 7, 11
    /// </summary>
    public SuperArrayValue<SkillEffect> skill_effect { get; set; }

    /// <summary>
    /// 新版伤害
    /// </summary>
    public SuperArrayValue<DamageType> arg_damage_type { get; set; }

    /// <summary>
    /// 新版公式
    /// </summary>
    public SuperArrayValue<string> arg_rpn { get; set; }

    /// <summary>
    /// 新版浮点数比例型参数
    /// </summary>
    public SuperArrayValue<float> arg_float { get; set; }

    /// <summary>
    /// 新版状态参数
    /// </summary>
    public SuperArrayObj<StateConfig> arg_state { get; set; }

    /// <summary>
    /// 新版器官参数
    /// </summary>
    public SuperArrayObj<OrgansConfig> arg_organs { get; set; }

    /// <summary>
    /// 获取技能描述
    /// </summary>
    /// <param name="activeSkill"></param>
    /// <returns></returns>
    public string GetDescip(IActiveSkill activeSkill = null) {
        // Live skill values override the config defaults when an instance is given. carry needs at
        // least two entries, which are shown as min~max.
        int[] carry = activeSkill == null ? this.carry.ToArray() : activeSkill.Carry;
        int cd = activeSkill == null ? this.cd : activeSkill.ResidualCd;
        int actionCost = activeSkill == null ? this.action_cost : (int)activeSkill.ActionCost;
        int manaCost = activeSkill == null ? this.mana_cost : (int)activeSkill.ManaCost;
        string descip = skill_des.ToString();
        descip = descip.Replace("<carry>", string.Format("{0}~{1}", carry[0], carry[1]));
        descip = descip.Replace("<cd>", cd.ToString());
        descip = descip.Replace("<ap>", actionCost.ToString());
        descip = descip.Replace("<mp>", manaCost.ToString());
        return descip;
    }
}

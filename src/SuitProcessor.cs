/*
 * Tracks suit bonuses for one owner. SuitProcessor keeps one SuitInfrom per SuitConfig: the entry
 * is added when the first matching piece registers and dropped when the last one leaves.
 * SuitInfrom holds the pieces counted for a suit. With n pieces, the suit's affix slots 0 to n-1
 * that aren't None are active, and each bonus getter sums arg_float over the active slots of its
 * affix kind. The static GetSuitInfrom resolves the info for a piece from its user, from a preview
 * hero, or as a fresh empty one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SuitProcessor : IEnumerable<KeyValuePair<SuitConfig, SuitInfrom>>
{
    /// <summary>
    /// An entry exists only while at least one registered piece of that suit remains.
    /// </summary>
    private readonly Dictionary<SuitConfig, SuitInfrom> suitDic = new Dictionary<SuitConfig, SuitInfrom>();

    public void RegisterEquip(Equip equip)
    {
        // Equipment with no suit is ignored by both registration and removal.
        if ( equip.config.suit == null ) return;

        if ( !suitDic.ContainsKey(equip.config.suit) )
            suitDic.Add(equip.config.suit, new SuitInfrom(equip.config.suit));

        // Registering the same equipment twice does nothing more, because AddEqp skips pieces it
        // already holds.
        suitDic[equip.config.suit].AddEqp(equip);
    }

    public void RemoveEquip(Equip equip)
    {
        if ( equip.config.suit == null ) return;
        if ( !suitDic.ContainsKey(equip.config.suit) ) return;

        suitDic[equip.config.suit].RemoveEqp(equip);
        if ( suitDic[equip.config.suit].Count <= 0 )
            suitDic.Remove(equip.config.suit);
    }

    /// <summary>
    /// 获取装备适配套装信息，如果装备没有适配套装，则返回null。
    /// 在主页里，当武器没有穿戴到英雄身上时，可以根据tempHero数据确定计算套装数据的英雄。
    /// </summary>
    /// <param name="equip"></param>
    /// <returns></returns>
    public static SuitInfrom GetSuitInfrom(Equip equip, HeroData tempHero = null)
    {
        if ( equip.config.suit == null )
        {
            return null;
        }

        // An unworn piece uses tempHero's current state when that hero already has the suit.
        // Otherwise it gets a fresh SuitInfrom with no pieces, where nothing is active and which
        // is not stored anywhere.
        if ( equip.user == null )
        {
            if ( tempHero != null )
            {
                if ( tempHero.suitProcessor.suitDic.ContainsKey(equip.config.suit) )
                {
                    return tempHero.suitProcessor.suitDic[equip.config.suit];
                }
                else
                {
                    return new SuitInfrom(equip.config.suit);
                }
            }
            else
            {
                return new SuitInfrom(equip.config.suit);
            }
        }

        // A worn piece must already be registered with its user's processor; otherwise this
        // throws.
        if ( !equip.user.suitProcessor.suitDic.ContainsKey(equip.config.suit) )
            throw new ArgumentNullException("获取套装信息错误");

        return equip.user.suitProcessor.suitDic[equip.config.suit];
    }

    /// <summary>
    /// Config-only version: returns null or a fresh empty SuitInfrom.
    /// </summary>
    public static SuitInfrom GetSuitInfrom(EquipConfig equipConfig)
    {
        if ( equipConfig.suit == null )
        {
            return null;
        }

        return new SuitInfrom(equipConfig.suit);
    }

    public IEnumerator<KeyValuePair<SuitConfig, SuitInfrom>> GetEnumerator()
    {
        // Enumerates the live dictionary, so registering or removing during a loop makes the
        // enumerator throw.
        return suitDic.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public class SuitInfrom
{
    public SuitInfrom(SuitConfig suitConfig)
    {
        this.suitConfig = suitConfig;
    }

    #region -- 套装附加效果 --

    /// <summary>
    /// 眩晕概率
    /// </summary>
    public float StunRate
    {
        get
        {
            // The four rate getters share one pattern: sum arg_float over the active slots of one
            // affix kind. For example, 3 pieces with slots [Stun 0.1, None, Stun 0.05] give a
            // StunRate of 0.15.
            float result = 0;
            foreach ( var index in ActiveAffixIndex )
            {
                if ( suitConfig.suit_affix[index] == EqpAffix.Stun )
                    result += suitConfig.arg_float[index];
            }

            return result;
        }
    }

    /// <summary>
    /// 携带上限
    /// </summary>
    public float CarryAdd
    {
        get
        {
            float result = 0;
            foreach ( var index in ActiveAffixIndex )
            {
                if ( suitConfig.suit_affix[index] == EqpAffix.Carry )
                    result += suitConfig.arg_float[index];
            }

            return result;
        }
    }

    /// <summary>
    /// 吸血
    /// </summary>
    public float SuckRate
    {
        get
        {
            float result = 0;
            foreach ( var index in ActiveAffixIndex )
            {
                if ( suitConfig.suit_affix[index] == EqpAffix.Suck )
                    result += suitConfig.arg_float[index];
            }

            return result;
        }
    }

    /// <summary>
    /// 仇恨强度
    /// </summary>
    public float HateRate
    {
        get
        {
            float result = 0;
            foreach ( var index in ActiveAffixIndex )
            {
                if ( suitConfig.suit_affix[index] == EqpAffix.Hatred )
                    result += suitConfig.arg_float[index];
            }

            return result;
        }
    }

    #endregion

    #region -- 公开变量 --

    public SuitConfig suitConfig;

    #endregion

    private readonly List<Equip> activeEquips = new List<Equip>();

    /// <summary>
    /// Number of counted pieces; SuitProcessor.RemoveEquip drops the whole suit entry when this
    /// reaches 0.
    /// </summary>
    public int Count => activeEquips.Count;

    public Property Suit_PropertyPercent
    {
        get
        {
            // PC affixes add to this percent table and P affixes to the flat one below, each keyed
            // by the slot's arg_property; a repeated property accumulates.
            Property temp = new Property();
            foreach ( var index in ActiveAffixIndex )
                if ( suitConfig.suit_affix[index] == EqpAffix.PC )
                    temp[suitConfig.arg_property[index]] += suitConfig.arg_float[index];

            return temp;
        }
    }

    public Property Suit_Property
    {
        get
        {
            Property temp = new Property();
            foreach ( var index in ActiveAffixIndex )
                if ( suitConfig.suit_affix[index] == EqpAffix.P )
                    temp[suitConfig.arg_property[index]] += suitConfig.arg_float[index];

            return temp;
        }
    }

    /// <summary>
    /// 已激活的套装词条的索引
    /// </summary>
    public List<int> ActiveAffixIndex
    {
        get
        {
            // Slot i becomes active once at least i+1 pieces are counted, so slot order is
            // activation order. With 2 pieces only slots 0 and 1 can be active, and the loop stops
            // at the table's end when pieces outnumber slots.
            List<int> list = new List<int>();
            for ( int i = 0; i < activeEquips.Count; i++ )
            {
                if ( i >= suitConfig.suit_affix.Count() ) break;
                if ( suitConfig.suit_affix[i] != EqpAffix.None )
                    list.Add(i);
            }

            return list;
        }
    }

    /// <summary>
    /// 未激活的套装词条的索引
    /// </summary>
    public List<int> UnActiveAffixIndex
    {
        get
        {
            List<int> list = new List<int>();
            // The complement of ActiveAffixIndex: the non-None slots from Count onward.
            for ( int i = activeEquips.Count; i < suitConfig.suit_affix.Count(); i++ )
            {
                if ( suitConfig.suit_affix[i] != EqpAffix.None )
                    list.Add(i);
            }

            return list;
        }
    }

    /// <summary>
    /// 已激活的装备
    /// </summary>
    public List<Equip> ActiveEquips => new List<Equip>(activeEquips);

    /// <summary>
    /// 未激活的套装装备
    /// </summary>
    public List<EquipConfig> UnActiveEquips
    {
        get
        {
            List<EquipConfig> list = new List<EquipConfig>();
            // Lists the suit_eqp configs that no counted piece uses.
            List<EquipConfig> activeConfigs = activeEquips.Select((Equip activeEquip) => { return activeEquip.config; }).ToList();
            foreach ( var each in suitConfig.suit_eqp )
            {
                if ( activeConfigs.Contains(each) == false )
                    list.Add(each);
            }

            return list;
        }
    }

    /// <summary>
    /// 注册套装装备
    /// </summary>
    /// <param name="equip"></param>
    public void AddEqp(Equip equip)
    {
        if ( equip.config.suit == null ) return;
        // A piece from a different suit throws instead of being counted.
        if ( equip.config.suit != suitConfig ) throw new ArgumentException();

        // A piece already counted is not added again.
        if ( !activeEquips.Contains(equip) )
            activeEquips.Add(equip);
    }

    /// <summary>
    /// 移除套装装备
    /// </summary>
    /// <param name="equip"></param>
    public void RemoveEqp(Equip equip)
    {
        if ( equip.config.suit == null ) return;

        if ( activeEquips.Contains(equip) )
            activeEquips.Remove(equip);
    }
}

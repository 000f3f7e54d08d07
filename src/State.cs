/*
 * Models one status effect that a source character puts on a target; its behaviour is chosen by
 * the config's state_effect. Outside code calls its hook and pipe methods during damage, healing,
 * movement, targeting, skill use and death. Each hook returns its input unchanged unless the state
 * is Active and the effect matches that hook. Effect formulas are RPN expressions bound to this
 * state's property bag under the prefix "state" and, in most places, to the source under "user". A
 * StatesContainer sets container and OnDestroy, and DestroySelf goes through that callback so the
 * container's stacking list stays consistent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class State
{


  public readonly StateConfig config;
  public readonly ICharacter source;
  public readonly ICharacter target;




  /// <summary>
  /// This is the per-instance value bag that formulas read as "state". It holds "t" for rounds left
  /// and, depending on the effect, "shield", "distance", dodge, damage or therapy.
  /// </summary>
  public Property property = new Property();


  int actedCount;
  int roundCounter;

  public State(StateConfig config, ICharacter source, ICharacter target, bool forcePer = false)
  {
    this.config = config;
    // overlying is the stack cap the container enforces, so a config with zero or less is
    // rejected, using its key as the message.
    if (config.overlying <= 0)
    {
      throw new System.ArgumentException(config.key);
    }
    this.source = source;
    this.target = target;
    // "t" starts at the configured round count and is counted down in OnRoundPass. Either forcePer
    // or a round count of zero or less makes the state permanent.
    property["t"] = config.round;
    // 永久状态
    if (forcePer)
      Permanet = true;
    else
      Permanet = config.round <= 0;
    // 盾
    if (config.state_effect == StateEffect.Shield)
    {
      // The shield amount is worked out once, at creation, from the first formula evaluated
      // against the target. DamagePipeTarget then draws it down.
      RPN rpn = new RPN(config.arg_rpn.ToArray(0));
      rpn.BandPrefix("state", property);
      rpn.BandPrefix("user", source);
      property["shield"] = rpn.Excute(target);
    }
    // 持续施法
    else if (config.state_effect == StateEffect.ContCasting)
    {
      // The count comes from arg_float[0]. A value of zero or less calls DestroySelf, which does
      // nothing here because the state is not yet Active.
      ActedCount = (int)config.arg_float[0];
    }
  }

  // 永久
  public bool Permanet { get; private set; }

  /// <summary>
  /// Setting this to zero or below destroys the state.
  /// </summary>
  public int ActedCount
  {
    get
    {
      return actedCount;
    }
    set
    {
      actedCount = value;
      if (actedCount <= 0)
        DestroySelf();
    }
  }

  public string Descript
  {
    get
    {
      // Each "<...>" token in the description is replaced by its inner text split on commas and
      // evaluated as RPN against the target. The "####" format rounds to a whole number, so 12.6
      // shows as "13" and 0 shows as nothing.
      System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"<[\w\d\.\,_\+\-\*\/]+>");
      string descript = rg.Replace(config.describe.ToString(), delegate (System.Text.RegularExpressions.Match match)
      {
        string rpnString = match.Value.Substring(1, match.Value.Length - 2);
        RPN rpn = new RPN(rpnString.Split(','));
        rpn.BandPrefix("state", property);
        rpn.BandPrefix("user", source);
        return rpn.Excute(target, target).ToString("####");
      });
      return descript;
    }
  }

  bool active;

  /// <summary>
  /// 是否激活状态
  /// </summary>
  public bool Active
  {
    get
    {
      return active;
    }
    set
    {
      // Listeners are registered only on an inactive-to-active change, so setting true twice does
      // not register them twice.
      if (value && !active)
      {
        // 注册事件
        mb = new MessengeBulider();
        mb.AddListener<int>(MSG_RoundCounter.RoundPass, OnRoundPass, -10);
        mb.AddListener<DeadReason>(MSG_Charcter.Die, OnCharacterDie);
      }
      else if (!value && active)
      {
        // Deactivation wipes every property value, including "t" and "shield", and drops the
        // listeners.
        property.Clear();
        if (mb != null)
          mb.DestroySelf();
      }
      active = value;
    }
  }

  MessengeBulider mb;

  /// <summary>
  /// roundCounter counts passes since the last DOT or HOT tick, and a tick fires once it reaches
  /// arg_float[0]. For example, with 2 the tick lands on the 2nd, 4th and later passes. Afterwards,
  /// a non-permanent state spends one round of "t", so a 3-round state ends on its third pass.
  /// </summary>
  void OnRoundPass(int count)
  {
    roundCounter++;
    // DOT
    if (config.state_effect == StateEffect.DOT)
    {
      // 次数
      if (roundCounter >= config.arg_float[0])
      {
        roundCounter = 0;
        RPN rpn = new RPN(config.arg_rpn.ToArray(0));
        // A damage-over-time formula must not contain an equals sign.
        if (rpn.hasEql) throw new RPNException();
        rpn.BandPrefix("state", property);
        rpn.BandPrefix("user", source);
        Damage damage = new Damage()
        {
          source = source,
          target = target,
          damage = rpn.Excute(target),
        };
        target.UnderAttack(damage);
        QuickAnima();
      }
    }
    else if (config.state_effect == StateEffect.HOT)
    {
      if (roundCounter >= config.arg_float[0])
      {
        roundCounter = 0;
        RPN rpn = new RPN(config.arg_rpn.ToArray(0));
        rpn.BandPrefix("state", property);
        rpn.BandPrefix("user", source);
        float preHp = target.GetProperty(GameProperty.nhp);
        // The healing reported in the Therapy message is the actual nhp change, read before and
        // after, not the raw formula value.
        target.SetProperty(GameProperty.nhp, rpn.Excute(target));
        float thenHp = target.GetProperty(GameProperty.nhp);
        MessengerCenter<ICharacter, ICharacter, float>.Post(MSG_ActiveSkill.Therapy, source, target, thenHp - preHp, MessengerMode.DONT_REQUIRE_LISTENER);
        QuickAnima();
      }
    }
    // 持续回合
    if (!Permanet)
    {
      if ((property["t"] -= 1) <= 0)
      {
        DestroySelf();
      }
    }
  }

  void OnCharacterDie(DeadReason dr)
  {
    if (!Active) return;
    // 杀死目标追加状态
    if (config.state_effect == StateEffect.AddStateOnKill)
    {
      // When the dying character's killer is this state's carrier, each state in arg_state is put
      // on the carrier, keeping the original source.
      if (dr.killer == target)
        foreach (var state in config.arg_state)
        {
          State newState = new State(state, source, target, false);
          target.StatesContainer.AddState(newState);
        }
    }
  }


  public Damage DamagePipeSlef(Damage dmg)
  {
    if (!Active) return dmg;
    // The attacker-to-victim grid distance is stored so that formulas can use "state" distance.
    property["distance"] = MapGrid.Distance(dmg.source.BlowGrid, dmg.target.BlowGrid);
    // 提升伤害
    if (config.state_effect == StateEffect.DamageImpro)
    {
      if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
      {
        QuickAnima();
        DamageImpro(ref dmg);
      }
    }
    // 克制生命值较少的
    else if (config.state_effect == StateEffect.DamageImproHPLess)
    {
      if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
      {
        // This compares the victim's current-to-maximum HP ratio with a threshold. For example,
        // 30/100 = 0.3 is below 0.5, so the boost applies.
        if (dmg.target.GetProperty(GameProperty.nhp) / dmg.target.GetProperty(GameProperty.hp) < config.arg_float[0])
        {
          QuickAnima();
          DamageImpro(ref dmg);
        }
      }
    }
    // 克制生命值较多的
    else if (config.state_effect == StateEffect.DamageImproHPLarge)
    {
      if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
      {
        {
          if (dmg.target.GetProperty(GameProperty.nhp) / dmg.target.GetProperty(GameProperty.hp) > config.arg_float[0])
          {
            QuickAnima();
            DamageImpro(ref dmg);
          }
        }
      }
    }
    return dmg;
  }

  void DamageImpro(ref Damage dmg)
  {
    RPN rpn = new RPN(config.arg_rpn.ToArray(0));
    if (rpn.hasEql) throw new RPNException();
    rpn.BandPrefix("state", property);
    // The damage is scaled by 1 plus the formula result. A result of 0.2 turns 100 damage into
    // 120. This formula is bound only to "state" and is evaluated with both source and target.
    dmg.damage *= 1 + rpn.Excute(dmg.source, dmg.target);
  }

  public Damage DamagePipeTarget(Damage dmg)
  {
    if (!Active) return dmg;
    property["distance"] = MapGrid.Distance(dmg.source.BlowGrid, dmg.target.BlowGrid);
    // 伤害减免
    if (config.state_effect == StateEffect.DamageReduc)
    {
      if (dmg.damage > 0)
      {
        if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
        {
          QuickAnima();
          // arg_float[0] is the fraction removed, with the remainder clamped at 0. A value of 0.3
          // leaves 70% of the damage, and 1.5 leaves none.
          float im = 1 - config.arg_float[0];
          if (im <= 0) im = 0;
          dmg.damage *= im;
        }
      }
    }
    else if (config.state_effect == StateEffect.DamageReducToState)
    {
      if (dmg.damage > 0)
      {
        if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
        {
          QuickAnima();
          // td ends as the amount absorbed. For example, 100 damage with 0.4 lets 60 through and
          // stores 40 as the damage property of each new state. Those new states have the carrier
          // as both source and target.
          float td = dmg.damage;
          float im = 1 - config.arg_float[0];
          if (im <= 0) im = 0;
          dmg.damage *= im;
          td -= dmg.damage;
          foreach (var state in config.arg_state)
          {
            State newState = new State(state, target, target);
            newState.property[GameProperty.damage] = td;
            target.StatesContainer.AddState(newState);
          }
        }
      }
    }
    // 闪避增加
    else if (config.state_effect == StateEffect.DodgeAdd)
    {
      // A successful dodge (its damage already 0) resets the built-up bonus; each hit taken adds
      // arg_float[0].
      if (dmg.dodge)
        this.property[GameProperty.dodge] = 0.0f;
      else if (dmg.damage > 0)
      {
        QuickAnima();
        this.property[GameProperty.dodge] += config.arg_float[0];
      }
    }
    // 自信
    else if (config.state_effect == StateEffect.Boldness)
    {
      if (dmg.damage > 0)
      {
        // This measures the distance from the attacker to this state's source, not to the carrier.
        // Within arg_float[0] tiles, the damage is cut by the fraction arg_float[1].
        int dis = MapGrid.Distance(dmg.source.BlowGrid, source.BlowGrid);
        if (dis <= config.arg_float[0])
        {
          QuickAnima();
          float im = 1 - config.arg_float[1];
          if (im <= 0) im = 0;
          dmg.damage *= im;
        }
      }
    }
    // 盾
    else if (config.state_effect == StateEffect.Shield)
    {
      // Chaos damage bypasses the shield. For example, with a 50 shield, a hit of 30 leaves a 20
      // shield and no damage. A later hit of 80 passes 60 through, empties the shield and destroys
      // the state.
      if (dmg.damage > 0 && dmg.type != DamageType.Chaos)
      {
        if (config.arg_damage_type[0] == DamageType.All || config.arg_damage_type[0] == dmg.type)
        {
          QuickAnima();
          if (property["shield"] > dmg.damage)
          {
            property["shield"] -= dmg.damage;
            dmg.damage = 0;
          }
          else
          {
            dmg.damage -= property["shield"];
            property["shield"] = 0;
            DestroySelf();
          }
        }
      }
    }
    else if (config.state_effect == StateEffect.Sleep)
    {
      // Sleep ends on any hit that deals positive damage.
      if (dmg.damage > 0)
        DestroySelf();
    }

    return dmg;
  }

  // 属性增益
  public Property IncProperty()
  {
    // A fresh Property is returned every time. For PropertyInc, the i-th formula's ExcuteInc
    // result is placed under the i-th arg_game_property, and the formulas must not contain an
    // equals sign.
    Property pro = new Property();
    if (!Active) return pro;
    if (config.state_effect == StateEffect.PropertyInc)
    {
      for (int i = 0; i < config.arg_rpn.Count(); i++)
      {
        RPN rpn = new RPN(config.arg_rpn.ToArray(i));
        rpn.BandPrefix("state", property);
        rpn.BandPrefix("user", source);
        if (rpn.hasEql) throw new RPNException("状态里的RPN不能有等号");
        pro[config.arg_game_property[i]] = rpn.ExcuteInc(target);
      }
    }
    // 士气不变动
    else if (config.state_effect == StateEffect.MoraleKeep)
    {
      pro[GameProperty.morale] = config.arg_float[0];
    }
    return pro;
  }


  // 属性管道
  // 信念
  public float IncValuePipe(string pro, float incValue)
  {
    if (!Active) return incValue;
    // 改变目标生命值
    if (config.state_effect == StateEffect.Faith)
    {
      // Only positive nhp changes, meaning healing, are boosted. With arg_float[0] of 0.5, +100
      // becomes +150.
      if (pro == GameProperty.nhp.ToString() && incValue > 0)
      {
        QuickAnima();
        incValue *= 1 + config.arg_float[0];
      }
    }
    return incValue;
  }


  public void DamageCountPipe(IActiveSkill skill, List<float> countList)
  {
    if (!Active) return;
    // 双砍
    if (config.state_effect == StateEffect.DoubleChop)
    {
      // For listed skills, an extra hit entry of 1 is added to countList, with a chance of
      // arg_float[0] per call.
      if (config.arg_active_skill.Contains(skill.Config<ActiveSkillConfig>()))
      {
        float r = UnityEngine.Random.Range(0.0f, 1.0f);
        if (r < config.arg_float[0])
        {
          QuickAnima();
          countList.Add(1);
        }
      }
    }
  }

  // 仇恨增益
  public float HatePipe(float hate)
  {
    if (!Active) return hate;
    // 挑衅
    if (config.state_effect == StateEffect.Provocative)
    {
      QuickAnima();
      // The hate factor is 1 plus the argument, floored at 0, so an argument of -2 removes all
      // hate rather than making it negative.
      float dh = 1 + config.arg_float[0];
      if (dh < 0) dh = 0;
      hate *= dh;
    }
    return hate;
  }

  // 目标合法性
  public float RankFixTarget(float rank, ICharacter blowAi)
  {
    if (!Active) return rank;
    // 隐藏
    if (config.state_effect == StateEffect.Hidden)
    {
      // A hidden carrier's rank drops to 0 for anyone rating it as a target.
      return 0;
    }
    return rank;
  }

  public float RankFixSelf(float rank, ICharacter target)
  {
    if (!Active) return rank;
    // 嘲讽
    if (config.state_effect == StateEffect.Mocking)
    {
      // The rank becomes maximal only when the character being rated is this state's source.
      if (source == target) return float.MaxValue;
    }
    return rank;
  }

  public void OnHit(HitBack db)
  {
    if (!Active) return;
    // 吸血
    if (config.state_effect == StateEffect.Suck)
    {
      // A fraction of the dealt damage goes to the source's nhp through SetProperty.
      float value = db.damage.damage * config.arg_float[0];
      if (value > 0)
      {
        QuickAnima();
        source.SetProperty(GameProperty.nhp, value);
      }
    }
    // 副产品
    else if (config.state_effect == StateEffect.Byproduct)
    {
      // Disperse(false) removes beneficial states from the hit character, while Pure's
      // Disperse(true) removes harmful ones. arg_float[0] sets how many.
      if (config.arg_active_skill.Contains(db.blowSkill.Config<ActiveSkillConfig>()))
      {
        ICharacter character = db.target as ICharacter;
        if (character != null)
          character.StatesContainer.Disperse(false, (int)config.arg_float[0]);
      }
    }
    // 回春
    else if (config.state_effect == StateEffect.Rejuvenation)
    {
      if (config.arg_active_skill.Contains(db.blowSkill.Config<ActiveSkillConfig>()))
      {
        ICharacter character = db.target as ICharacter;
        if (character != null && db.therapy > 0)
          foreach (var state in config.arg_state)
          {
            // Each new state records the healing amount as "therapy" so its own formulas can scale
            // from it.
            State newState = new State(state, target, character);
            newState.property["therapy"] = db.therapy;
            character.StatesContainer.AddState(newState);
          }
      }
    }
    // 祛除
    else if (config.state_effect == StateEffect.Pure)
    {
      if (config.arg_active_skill.Contains(db.blowSkill.Config<ActiveSkillConfig>()))
      {
        ICharacter character = db.target as ICharacter;
        if (character != null)
          character.StatesContainer.Disperse(true, (int)config.arg_float[0]);
      }
    }
    // 治疗关联
    else if (config.state_effect == StateEffect.TherapyLink)
    {
      // Healing done to anyone other than the source also heals the source, by the fraction
      // arg_float[0].
      if (db.target != source && config.arg_active_skill.Contains(db.blowSkill.Config<ActiveSkillConfig>()))
      {
        if (db.therapy > 0)
        {
          source.SetProperty(GameProperty.nhp, db.therapy * config.arg_float[0]);
        }
      }
    }
  }

  public bool OnDie()
  {
    // Returning false cancels the death. Desperate destroys itself, so it saves the carrier only
    // once.
    if (!Active) return true;
    // 濒死
    if (config.state_effect == StateEffect.Desperate)
    {
      QuickAnima();
      // The carrier is saved at full HP, set without the usual incremental change, and lives on.
      target.SetProperty("nhp", target.GetProperty("hp"), false);
      DestroySelf();
      return false;
    }
    return true;
  }

  public float ActionValuePipe(float action)
  {
    if (!Active) return action;
    // 技能行动增减
    if (config.state_effect == StateEffect.SkillActionReduc)
    {
      // The arguments in this pipe and in ManaPipe and CdPipe are signed fractions. For example,
      // -0.2 cuts the value by 20%, and nothing clamps the result.
      action *= 1 + config.arg_float[0];
    }
    return action;
  }

  public float ManaPipe(float value)
  {
    if (!Active) return value;
    // 技能耗蓝减少
    if (config.state_effect == StateEffect.ManaReduc)
    {
      value *= 1 + config.arg_float[0];
    }
    return value;
  }

  public float CdPipe(float value)
  {
    if (!Active) return value;
    // 技能cd减少
    if (config.state_effect == StateEffect.CdReduc)
    {
      value *= 1 + config.arg_float[0];
    }
    return value;
  }

  /// <summary>
  /// immPass counts consecutive passes in which the carrier moved zero steps.
  /// </summary>
  int immPass;
  public void OnPass(int step)
  {
    if (!Active) return;
    if (step == 0)
      immPass++;
    else
      immPass = 0;
    for (int i = 0; i < linkStates.Count; i++)
    {
      if (!linkStates[i].Active)
      {
        // Stopping linked states that were already destroyed elsewhere are dropped here. i-- keeps
        // the loop from skipping the next entry after RemoveAt.
        linkStates.RemoveAt(i--);
      }
    }
    if (config.state_effect == StateEffect.AddStateOnNoMove)
    {
      // Every qualifying pass adds another set of states. The first pass with movement destroys
      // all of them.
      if (immPass >= config.arg_float[0])
      {
        foreach (var state in config.arg_state)
        {
          State newState = new State(state, target, target);
          target.StatesContainer.AddState(newState);
          linkStates.Add(newState);
        }
      }
      else
      {
        foreach (var state in linkStates)
        {
          state.DestroySelf();
        }
        linkStates.Clear();
      }
    }
  }

  public int MoveCostPipe(int cost, int step)
  {
    if (!Active) return cost;
    // 蓄力
    if (config.state_effect == StateEffect.Inch)
    {
      // Moves shorter than arg_float[0] steps cost nothing.
      if (step < config.arg_float[0])
      {
        cost = 0;
      }
    }
    return cost;
  }

  public int[] SkillCarry(int[] carry, IActiveSkill skill)
  {
    if (!Active) return carry;
    // 技能携带数量变换
    if (config.state_effect == StateEffect.SkillCarry)
    {
      // A null skill list matches every skill. Both carry counts are shifted by the arguments and
      // floored at 0.
      if (config.arg_active_skill == null || config.arg_active_skill.Contains(skill.Config<ActiveSkillConfig>()))
      {
        carry[0] += (int)config.arg_float[0];
        carry[1] += (int)config.arg_float[1];
        if (carry[0] < 0) carry[0] = 0;
        if (carry[1] < 0) carry[1] = 0;
      }
    }
    return carry;
  }

  /// <summary>
  /// 当前状态是否是封禁或晕眩
  /// </summary>
  public bool Coma()
  {
    if (!Active) return false;
    if (config.state_effect == StateEffect.Coma || config.state_effect == StateEffect.Sleep)
      return true;
    return false;
  }
  /// <summary>
  /// 效果本身
  /// </summary>
  void QuickAnima()
  {
    // This relies on container having been set by StatesContainer.AddState.
    container.QuickEffect(this);
  }

  // 主动摧毁状态
  public Action OnDestroy;
  public void DestroySelf()
  {
    // An inactive state ignores the call. A contained state goes through the container's callback.
    // A state without one just deactivates.
    if (!Active) return;
    if (OnDestroy != null)
    {
      OnDestroy();
    }
    else
      Active = false;
  }

  public StatesContainer container;
  /// <summary>
  /// These are the states this one created for AddStateOnNoMove. Their lifetime is tied to the
  /// carrier standing still.
  /// </summary>
  List<State> linkStates = new List<State>();
}

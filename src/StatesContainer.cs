/*
 * Keeps the states on one character, grouped per StateConfig. In each group, permanent states are
 * placed first, and only the first overlying entries are Active. AddState wires each state's
 * OnDestroy to remove it from its group and reactivate the survivors by position, and DestroySelf,
 * Disperse and stack overflow all go through that callback. Enumerating the container yields only
 * the active part of each group. QuickEffect spawns a state's operation effect on its target and
 * blocks the same effect name until a timer clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;


public class StatesContainer : IEnumerable<State>
{
  ICharacter owner;
  Dictionary<StateConfig, List<State>> stateDic = new Dictionary<StateConfig, List<State>>();

  public List<string> banEffect = new List<string>();

  public StatesContainer(ICharacter owner)
  {
    this.owner = owner;
  }

  List<State> States
  {
    get
    {
      List<State> res = new List<State>();
      foreach (var kv in stateDic)
      {
        StateConfig sc = kv.Key;
        List<State> stateList = kv.Value;
        // The element index limits each group to its first overlying entries, the same ones
        // AddState marks Active.
        res.AddRange(stateList.TakeWhile((t, i) => i < sc.overlying));
      }
      return res;
    }
  }

  public void AddState(State state)
  {
    if (owner.Dead) return;
    state.container = this;
    List<State> stateList;
    if (stateDic.ContainsKey(state.config))
    {
      stateList = stateDic[state.config];
    }
    else
    {
      stateList = new List<State>();
      stateDic.Add(state.config, stateList);
      // A config's mark bubble is added when its group first appears, and it is removed in
      // OnDestroy when the group empties.
      if (state.config.mark != null)
      {
        GameObject obj = SuperResource.GetInstance(state.config.mark);
        owner.Bubble.Add(obj);
      }
    }

    // Permanent states go to the front, so they take the active slots ahead of timed ones.
    if (state.Permanet)
      stateList.Insert(0, state);
    else
      stateList.Add(state);
    state.Active = true;

    state.OnDestroy = () =>
    {
      stateDic[state.config].Remove(state);
      if (stateDic[state.config].Count <= 0)
      {
        stateDic.Remove(state.config);
        if (state.config.mark != null)
        {
          owner.Bubble.Remove(state.config.mark);
        }
      }
      state.Active = false;
      // stateList is the group captured when this state was added, and its survivors are
      // re-activated by position.
      for (int i = 0; i < stateList.Count; i++)
      {
        stateList[i].Active = i < state.config.overlying;
      }
    };
    // 去除掉已经叠满的状态，使其不再生效
    if (stateList.Count > state.config.overlying)
    {
      // Overflow evicts the oldest non-permanent state. For example, with overlying 2, adding C to
      // [A,B] gives [A,B,C], and A is destroyed, leaving [B,C]. If every state is permanent, none
      // is evicted and the extra ones stay inactive.
      int index = stateList.FindIndex(s => !s.Permanet);
      if (index >= 0)
        stateList[index].OnDestroy();
    }
    for (int i = 0; i < stateList.Count; i++)
    {
      stateList[i].Active = i < state.config.overlying;
    }
  }

  // 随机驱散
  public List<State> Disperse(bool def, int count = 1)
  {
    List<State> res = new List<State>();
    if (owner.Dead) return res;
    // Only active, non-permanent states can be dispersed. def true picks harmful states, and def
    // false picks beneficial ones.
    List<State> list = States.Where(state => state.config.beneficial != def && !state.Permanet).ToList();
    for (int i = 0; i < count; i++)
    {
      if (list.Count <= 0) break;
      State state = list.RandomPopElement();
      res.Add(state);
      state.OnDestroy();
    }
    return res;
  }


  // 彻底清零所有状态
  public void DestroySelf()
  {
    // States are deactivated directly, without running OnDestroy callbacks.
    foreach (var value in stateDic.Values)
    {
      foreach (var item in value)
      {
        item.Active = false;
      }
    }
    stateDic.Clear();
  }

  public void QuickEffect(State state)
  {
    // 配置了效果
    if (!string.IsNullOrEmpty(state.config.operation_effect))
    {
      // 不被禁止
      if (!banEffect.Contains(state.config.operation_effect))
      {
        GameObject effect = SuperResource.GetInstance(state.config.operation_effect);
        EffectCreator.SetLayer(state.target, effect);
        SuperTool.SetParentAndZero(state.target.GetTransform, effect.transform, 0);
        // The effect name stays blocked for this container until the 1.0 timer calls
        // RemoveBanList.
        banEffect.Add(state.config.operation_effect);
        SuperTimer.SetTimer(1.0f, RemoveBanList, state.config.operation_effect);
      }
    }
  }

  void RemoveBanList(object s)
  {
    banEffect.Remove((string)s);
  }

  public IEnumerator<State> GetEnumerator()
  {
    return States.GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

}

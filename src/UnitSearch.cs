/*
 * Collects grids and units around an initiating ISearch. GetSearch asks the initiator's grid for
 * grids within carry, then runs each grid and any unit standing on it through TestAndAdd.
 * TestAndAdd rejects candidates by distance, visibility and unit type, and finally by the optional
 * checkFunc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 搜素
/// 可搜索类型
/// - 空地面 (1)
/// - 角色 (2)
/// - 怪物 (3)
/// - 主角 (4)
/// 可选择是否搜素暗中查探的格子 (canSee，"0不限制1只搜可见格子2只暗中查探")  
/// </summary>
public class UnitSearch {
    /// <summary>
    /// 检查委托方法，方便拓展
    /// </summary>
    public Func<ISearch,bool> checkFunc;


    /// <summary>
    /// 发起人
    /// </summary>
    private readonly ISearch initiating;
    
    /// <summary>
    /// 距离限制
    /// </summary>
    public  int[] carry; 
    /// <summary>
    /// 类型 1空地面2角色3怪物4主角
    /// </summary>
    public int unitType;
    /// <summary>
    /// 0不限制，1只搜可见格子，2只暗中查探
    /// </summary>
    public byte canSee; 

    /// <summary>
    /// initiating是角色时才有值
    /// </summary>
    private ICharacter searcher;
    public UnitSearch(ISearch initiating) {
        this.initiating = initiating;
        if (initiating is ICharacter) {
            searcher = initiating as ICharacter;
        }
    }

    /// <summary>
    /// 一个基础筛选方法
    /// </summary>
    /// <param name="search"></param>
    /// <returns></returns>
    private ISearch TestAndAdd(ISearch search) {
        int dis = MapGrid.Distance(search.BlowGrid, initiating.BlowGrid);
        // Both carry bounds are inclusive: with carry {1, 3}, distances 1, 2 and 3 pass.
        if (dis < carry[0] || dis > carry[1]) {
            return null;
        }
        var mon = searcher as Monster;
        // A searcher that is a Monster outside the Hero camp skips the canSee filter.
        if (mon != null && mon.Camp != Camp.Hero) {
            //敌人是瞎的
        }
        else {
            // canSee 1 drops targets on Hide grids and 2 drops those on Show grids, judged by the
            // grid the target stands on; any other value keeps both.
            if (canSee == 1 && search.BlowGrid.Mode == Grid_Mode.Hide || 
                canSee == 2 && search.BlowGrid.Mode == Grid_Mode.Show) {
                return null;
            }
        }

        // Type 1 accepts only map grids with nothing on them; a unitType matching no branch adds
        // no type filter.
        if (unitType == 1) {
            var grid2 = search as MapGrid;
            if (grid2 == null || grid2.onto != null) {
                return null;
            }
        }
        else if (unitType == UnitType.All) {
            if (!(search is ICharacter)) {
                return null;
            }
        }
        else if (unitType == 3) {
            if (!(search is Monster)) {
                return null;
            }
        }
        else if (unitType == 4) {
            if (!(search is Hero)) {
                return null;
            }
        }

        if (checkFunc != null) {
            return checkFunc(search) ? search : null;
        }
        return search;
    }

    /// <summary>
    /// 获取搜索到的东西
    /// </summary>
    public List<ISearch> GetSearch() {
        var searchList = new List<ISearch>();
        var res = initiating.BlowGrid.GetDistance(carry);
        foreach (MapGrid grid in res) {
            var r1 = TestAndAdd(grid);
            if (r1 != null)
                searchList.Add(r1);

            // A grid and its occupant are tested separately, so one grid can yield both.
            var unit = grid.onto as ISearch;
            if (unit != null) {
                var r2 = TestAndAdd(unit);
                if (r2 != null)
                    searchList.Add(r2);
            }
        }
        return searchList;
    }


    /// <summary>
    /// 获取搜索到的东西
    /// </summary>
    public List<T> GetSearch<T>() {
        var lst = GetSearch();
        // Each result is cast through object, so every found item must be a T: asking for Monster
        // when a grid was found throws InvalidCastException.
        var lst2 = lst.Select(t => (T)(object)t).ToList();
        return lst2;
    }
}

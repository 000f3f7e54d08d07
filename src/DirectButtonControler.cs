/*
 * Keeps four move arrows around a hero in step with the grids beside it, and moves the hero when
 * one is pressed. The hero is found once in Start by searching up the hierarchy, and the
 * neighbours are rechecked every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class DirectButtonControler : MonoBehaviour
{
    private Hero hero;
    public DirectButton[] directButtons;
    private void Start()
    {
        hero = SuperTool.GetComponentUpward<Hero>(transform);
    }
    private void Update()
    {
        // Grids are listed as GetAdj 2, 3, 4, 1, the left, down, right and up sides used by the
        // handlers below, so directButtons must be assigned in that order.
        List<MapGrid> list = new List<MapGrid>() { hero.BlowGrid.GetAdj(2), hero.BlowGrid.GetAdj(3), hero.BlowGrid.GetAdj(4), hero.BlowGrid.GetAdj(1) };
        for (int i = 0; i < list.Count; i++)
        {
            // An arrow is hidden toward a blocked, missing or occupied cell and while the target
            // mask is open, and shown again once its cell is free.
            if (list[i] == null || !list[i].IsEmpty || SingleGameObject<TargetSelectMask>.Instance.Open)
            {
                directButtons[i].SetState(false);
                continue;
            }
            if (list[i].onto is Monster)
            {
                directButtons[i].SetState(false);
                continue;
            }
            if (list[i].onto is Hero)
            {
                directButtons[i].SetState(false);
                continue;
            }
            directButtons[i].SetState(true);
        }
    }
    /// <summary>
    /// Each handler moves the hero to the adjacent grid on its side.
    /// </summary>
    public void OnUp()
    {
        hero.OnMove(hero.BlowGrid.GetAdj(1));
    }
    public void OnLeft()
    {
        hero.OnMove(hero.BlowGrid.GetAdj(2));
    }
    public void OnDown()
    {
        hero.OnMove(hero.BlowGrid.GetAdj(3));
    }
    public void OnRight()
    {
        hero.OnMove(hero.BlowGrid.GetAdj(4));
    }
}

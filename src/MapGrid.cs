/*
 * Represents one cell of a room grid and answers grid-geometry and pathfinding questions for it.
 * RoomContainer.CreatRoom fills in row, col and blowRoom after creating the cell, and neighbour
 * lookups all go through blowRoom.GetGridByIndex, so those fields must be set before GetAdj,
 * GetRange or GetDistance are called. Awake attaches an AStarNode whose blockLevelFun works out
 * the cell's level each time it is asked, from the occupant, the turn, the shared findPathType,
 * Mode and IsEmpty. Setting Mode restyles the child sprites, and switching to Show posts
 * MSG_MapGrid.Open. Clicks are passed to the Stage and then posted as MSG_MapGrid.Click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapGrid : MonoBehaviour, ISearch, ISuperTouchRecever
{

    public int col;
    public int row;
    public Transform spritePos;
    public Transform organsPos;
    private Organs organs;
    [HideInInspector]
    public AStarNode node;
    public Transform ontoPos;
    public Onto onto;
    public RoomContainer blowRoom;

    public bool forceWayfind;

    /// <summary>
    /// Shared by every grid. It is read only for occupied cells during the monster turn: 0 gives
    /// -1, 1 gives 999 and 2 gives 0. Any other value falls through to the IsEmpty check.
    /// </summary>
    public static byte findPathType;

    #region 【属性】
    public Organs Organs
    {
        get
        {
            return organs;
        }

        // The previous Organs is disarmed before it is replaced, and the new one is reparented
        // under organsPos.
        set
        {
            if (organs != null)
            {
                organs.Disarm();
            }
            organs = value;
            SuperTool.SetParentAndZero(organsPos, organs.transform, 0, true);
        }
    }

    private bool isEmpty = true;
    public bool IsEmpty
    {
        get
        {
            return isEmpty;
        }
        set
        {
            // The sprite's z only moves when the value actually changes: it goes to 0 when the
            // cell becomes empty and to -0.11 when it becomes filled. Setting the same value again
            // leaves the position alone.
            if (value && !isEmpty)
            {
                this.spritePos.localPosition = SuperTool.SetVectorZ(this.spritePos.localPosition, 0);
            }else if(!value && isEmpty)
            {
                this.spritePos.localPosition = SuperTool.SetVectorZ(this.spritePos.localPosition,-0.11f);
            }
            isEmpty = value;
        }
    }

    private Grid_Mode mode;
    public Grid_Mode Mode
    {
        get
        {
            return mode;
        }

        // Only Hide and Show are handled, and any other value leaves mode unchanged. Under haze,
        // Hide only halves the sprites' alpha. Otherwise Hide moves them to the HideGrid layer and
        // tints them grey. Show posts Open on every assignment, even when the cell is already
        // shown.
        set
        {
            if (value == Grid_Mode.Hide)
            {
                var sprites = SuperTool.GetComponentsInChildren<SpriteRenderer>(spritePos);
                if (SingleGameObject<GameManager>.Instance.Haze)
                {
                    foreach (var item in sprites)
                    {
                        item.color = SuperTool.SetVectorW(item.color, 0.5f);
                    }
                }
                else
                {
                    foreach (var item in sprites)
                    {
                        item.sortingLayerName = "HideGrid";
                        item.color = SuperTool.CreateColor("858585FF");
                    }
                }

                mode = value;
            }
            else if (value == Grid_Mode.Show)
            {
                var sprites = SuperTool.GetComponentsInChildren<SpriteRenderer>(spritePos);
                foreach (var item in sprites)
                {
                    item.sortingLayerID = 0;
                    item.color = Color.white;
                }
                mode = value;
                MessengerCenter<MapGrid>.Post(MSG_MapGrid.Open, this, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }
    #endregion

    #region 【Unity方法】
    void Awake()
    {
        node = gameObject.AddComponent<AStarNode>();
        // The decision goes in this order: forceWayfind forces 0. An occupant then decides by
        // turn. If there is no occupant, or findPathType is unmatched, a filled cell gives -1 and
        // an empty one gives 0.
        node.blockLevelFun = () =>
        {
            if (forceWayfind)
            {
                return 0;
            }
            if (onto != null)
            {
                if (RoundManager.MonsterTrun)
                {
                    if(findPathType == 0)
                    {
                        return -1;
                    }else if(findPathType == 1)
                    {
                        return 999;
                    }
                    else if(findPathType == 2)
                    {
                        return 0;
                    }
                }
                else
                {
                    // On the non-monster turn, an occupied cell gives -1 while shown and 0 while
                    // hidden.
                    if (Mode == Grid_Mode.Show)
                    {
                        return -1;
                    }
                    else if (Mode == Grid_Mode.Hide)
                    {
                        return 0;
                    }
                }
            }


            if (!IsEmpty)
            {
                return -1;
            }

            return 0;
        };
    }

    void OnDestroy()
    {
    }
    #endregion
    /// <summary>
    /// Direction codes are 1 for row+1, 2 for col-1, 3 for row-1 and 4 for col+1, the same codes
    /// Direction returns. Off the grid the result is null. Any other code throws.
    /// </summary>
    public MapGrid GetAdj(int dir)
    {
        if (dir == 1)
        {
            return blowRoom.GetGridByIndex(row + 1, col);
        }
        else if (dir == 2)
        {
            return blowRoom.GetGridByIndex(row, col - 1);
        }
        else if (dir == 3)
        {
            return blowRoom.GetGridByIndex(row - 1, col);
        }
        else if (dir == 4)
        {
            return blowRoom.GetGridByIndex(row, col + 1);
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// range[0] and range[1] are the inclusive minimum and maximum Manhattan distances, so at least
    /// two values are needed. For example, {1,2} from [3,3] keeps [4,3] and [5,3] but drops [3,3]
    /// itself and [5,5], which is 4 away.
    /// </summary>
    public List<MapGrid> GetDistance(params int[] range)
    {
        var grids = GetRange(range[1]);

        List<MapGrid> result = new List<MapGrid>();
        foreach (var item in grids)
        {
            int distance = Distance(this, item);
            if (distance < range[0] || distance > range[1])
            {
                continue;
            }
            result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// Returns the square of side 2*range+1 around this cell, the cell itself included, clipped to
    /// the grid. With range 1 at [0,0] it returns 4 cells.
    /// </summary>
    public List<MapGrid> GetRange(int range)
    {
        List<MapGrid> result = new List<MapGrid>();
        for (int i = -range; i <= range; i++)
        {
            if (row + i < 0 || row + i >= blowRoom.grids.GetLength(0)) { continue; }
            for (int j = -range; j <= range; j++)
            {
                if (col + j < 0 || col + j >= blowRoom.grids.GetLength(1)) { continue; }
                MapGrid temp = (blowRoom.GetGridByIndex(row + i, col + j));
                if (temp != null)
                {
                    result.Add(temp);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Assigning a sprite always switches the cell to Hide, so every cell dressed by CreatRoom
    /// starts out hidden.
    /// </summary>
    public void SetSprite(GameObject sp)
    {
        SuperTool.SetParentAndZero(spritePos, sp.transform, 0, true);
        Mode = Grid_Mode.Hide;
    }

    #region 统计
    /// <summary>
    /// Manhattan distance: from [0,0] to [2,3] is 5.
    /// </summary>
    public static int Distance(MapGrid a, MapGrid b)
    {
        return Mathf.Abs(a.col - b.col) + Mathf.Abs(a.row - b.row);
    }


    /// <summary>
    /// A grid reports itself as its own BlowGrid, and the setter ignores any value it is given.
    /// </summary>
    public MapGrid BlowGrid
    {
        get
        {
            return this;
        }

        set
        {

        }
    }

    public void On_MouseDown(TouchInfrom tf)
    {

    }

    public void On_MouseUp(TouchInfrom tf)
    {

    }

    public void On_Click(TouchInfrom tf)
    {
        // The Stage handles the click before the Click message is posted.
        SingleGameObject<Stage>.Instance.On_Click(tf);
        MessengerCenter<MapGrid>.Post(MSG_MapGrid.Click, this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void On_LongClick(TouchInfrom tf)
    {

    }

    public void On_LongPress(TouchInfrom tf)
    {

    }

    public void On_Drag(TouchInfrom tf)
    {
        SingleGameObject<Stage>.Instance.On_Drag(tf);
    }

    public bool Occlusion
    {
        get
        {
            return false;
        }
    }

    public Transform GetTransform => transform;

    #endregion

    /// <summary>
    /// 附近方向
    /// </summary>
    public static byte NearDirection(MapGrid center, MapGrid near)
    {
        // Uses its own numbering, not GetAdj's: 1 when near is at row+1, 3 at col-1, 5 at row-1
        // and 7 at col+1. It returns 0 unless the two cells are exactly 1 apart.
        if (Distance(center,near) == 1)
        {
            if (near.row - 1 == center.row && near.col == center.col)
            {
                return 1;
            }
            else if (near.row - 1 == center.row && near.col + 1== center.col)
            {
                return 2;
            }
            else if (near.row == center.row && near.col + 1 == center.col)
            {
                return 3;
            }
            else if (near.row + 1 == center.row && near.col + 1 == center.col)
            {
                return 4;
            }
            else if (near.row + 1 == center.row && near.col == center.col)
            {
                return 5;
            }
            else if (near.row + 1 == center.row && near.col - 1 == center.col)
            {
                return 6;
            }
            else if (near.row == center.row && near.col - 1 == center.col)
            {
                return 7;
            }
            else if (near.row - 1 == center.row && near.col - 1 == center.col)
            {
                return 8;
            }
            else
            {
                throw new System.Exception("位置探知错误");
            }
        }
        return 0;
    }

    /// <summary>
    ///  方向
    /// </summary>
    public static byte Direction(MapGrid center, MapGrid near)
    {
        // Returns 0 only for the same object. Cells on the same row or column get GetAdj's codes
        // at any distance. Diagonal pairs throw.
        if (center == near)
        {
            return 0;
        }

       if(near.row > center.row && near.col == center.col)
        {
            return 1;
        }
        else if (near.row == center.row && near.col < center.col)
        {
            return 2;
        }
        else if (near.row < center.row && near.col == center.col)
        {
            return 3;
        }
        else if (near.row == center.row && near.col > center.col)
        {
            return 4;
        }
        else
        {
            throw new System.Exception("位置探知错误");
        }
    }

    public override string ToString()
    {
        // The result reads like "Hero[2,3]". When the cell is empty or holds another Onto type, it
        // is just "[2,3]".
        string ontotype = string.Empty;
        if(onto != null)
        {
            if(onto is Hero)
            {
                ontotype = "Hero";
            }else if(onto is Monster)
            {
                ontotype = "Monster";
            }
        }
        return string.Format("{0}[{1},{2}]",ontotype,row,col);
    }
}

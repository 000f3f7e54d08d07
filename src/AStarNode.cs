using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 寻路节点：MapGrid 添加，RoomContainer 连接相邻节点
/// </summary>
public class AStarNode : MonoBehaviour
{
    /// <summary>
    /// 相邻节点
    /// </summary>
    public List<AStarNode> linkNode = new List<AStarNode>();

    /// <summary>
    /// 阻碍等级：-1 不可通过，0 畅通，更高的等级通过的代价更高
    /// </summary>
    public Func<int> blockLevelFun = () => 0;
}

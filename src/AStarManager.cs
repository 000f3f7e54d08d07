using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A*寻路。Entering a node costs EvaluateG plus its block level; a node at -1 is closed. The
/// start node's own level does not block.
/// </summary>
public static class AStarManager
{
    /// <summary>
    /// 相邻两点间的代价 (center, near)
    /// </summary>
    public static Func<AStarNode, AStarNode, int> EvaluateG = (center, near) => 1;

    /// <summary>
    /// 到终点的估计代价
    /// </summary>
    public static Func<AStarNode, AStarNode, int> EvaluateH = (node, end) => 0;

    // Cost of stepping from center onto near; -1 when near is closed.
    private static int StepCost(AStarNode center, AStarNode near)
    {
        int level = near.blockLevelFun();
        return level < 0 ? -1 : EvaluateG(center, near) + level;
    }

    /// <summary>
    /// The cheapest path from start to end, both included; empty when there is none.
    /// </summary>
    public static List<AStarNode> GetPath(AStarNode start, AStarNode end)
    {
        var g = new Dictionary<AStarNode, int> { { start, 0 } };
        var from = new Dictionary<AStarNode, AStarNode>();
        var open = new List<AStarNode> { start };
        var closed = new HashSet<AStarNode>();
        while (open.Count > 0)
        {
            AStarNode current = open.OrderBy(n => g[n] + EvaluateH(n, end)).First();
            if (current == end)
            {
                var path = new List<AStarNode> { end };
                while (from.ContainsKey(path[0]))
                {
                    path.Insert(0, from[path[0]]);
                }
                return path;
            }
            open.Remove(current);
            closed.Add(current);
            foreach (var near in current.linkNode)
            {
                int step = closed.Contains(near) ? -1 : StepCost(current, near);
                if (step < 0)
                {
                    continue;
                }
                int cost = g[current] + step;
                int known;
                if (!g.TryGetValue(near, out known) || cost < known)
                {
                    g[near] = cost;
                    from[near] = current;
                    if (!open.Contains(near))
                    {
                        open.Add(near);
                    }
                }
            }
        }
        return new List<AStarNode>();
    }

    /// <summary>
    /// Every node reachable from start for at most cost, start included.
    /// </summary>
    public static List<AStarNode> GetPathMap(AStarNode start, int cost)
    {
        var g = new Dictionary<AStarNode, int> { { start, 0 } };
        var open = new List<AStarNode> { start };
        while (open.Count > 0)
        {
            AStarNode current = open.OrderBy(n => g[n]).First();
            open.Remove(current);
            foreach (var near in current.linkNode)
            {
                int step = StepCost(current, near);
                if (step < 0 || g[current] + step > cost)
                {
                    continue;
                }
                int known;
                if (!g.TryGetValue(near, out known) || g[current] + step < known)
                {
                    g[near] = g[current] + step;
                    open.Add(near);
                }
            }
        }
        return g.Keys.ToList();
    }
}

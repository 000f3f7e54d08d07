using System.Collections.Generic;

/// <summary>
/// 权重区间：按权重随机选出一个下标
/// </summary>
public class WeightSection
{
    private readonly List<int> weights;

    public WeightSection(List<int> weights)
    {
        this.weights = weights;
    }

    /// <summary>
    /// A random index, each taken with its weight's share of the total; -1 when no weight is
    /// above 0.
    /// </summary>
    public int RanPoint()
    {
        int total = 0;
        foreach (var w in weights)
        {
            total += w > 0 ? w : 0;
        }
        if (total <= 0)
        {
            return -1;
        }
        int point = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] <= 0)
            {
                continue;
            }
            if (point < weights[i])
            {
                return i;
            }
            point -= weights[i];
        }
        return -1;
    }
}

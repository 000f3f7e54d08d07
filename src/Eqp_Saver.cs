/*
 * Persisted equipment state: config key, level, quality, recorded random rolls and chosen affix
 * indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Eqp_Saver : SaveLocal
{
    public string configKey;
    public int level;
    public int quality;
    public List<double> randoms = new List<double>();
    public List<int> affixIndex = new List<int>();
}

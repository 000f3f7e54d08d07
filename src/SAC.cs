using UnityEngine;
using System.Collections.Generic;
using LitJson;
using cn.bmob.io;

public class SAC : SaveLocal
{
    /// <summary>
    /// Clearance count keyed by a long id.
    /// </summary>
    public Dictionary<long, int> clearanceCount;
}

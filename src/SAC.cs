using UnityEngine;
using System.Collections.Generic;
using LitJson;
using cn.bmob.io;

public class SAC : SaveLocal
{
    /// <summary>
    /// Clearance count keyed by an id, as text: a save's dictionary keys can only be strings.
    /// </summary>
    public Dictionary<string, int> clearanceCount;
}

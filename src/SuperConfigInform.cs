/*
 * Holds one constant: the default path string used for config path lookup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
internal class SuperConfigInform
{

    /// <summary> 配置路径 </summary>
    public const string SuperConfigDefaultPathOfEasyConfig = "Config/ConfigPath";
}

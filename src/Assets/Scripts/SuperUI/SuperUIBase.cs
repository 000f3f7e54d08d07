using System;
using UnityEngine;

namespace Assets.Scripts.SuperUI
{
    /// <summary>
    /// Base of the UI controls. AlowFun, when set, decides whether any of them takes input.
    /// </summary>
    public class SuperUIBase : MonoBehaviour
    {
        public static Func<bool> AlowFun;
    }
}

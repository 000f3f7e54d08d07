using Assets.Scripts.SuperUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;




/// <summary>
/// Declared outside the namespace, so it needs no namespace import.
/// </summary>
[Serializable]
public class OneArgEvent : UnityEvent<int>
{

}

namespace Assets.Scripts.SuperUI
{
    [Serializable]
    public class TriggerClickEvent : UnityEvent<bool>
    {
    }

}

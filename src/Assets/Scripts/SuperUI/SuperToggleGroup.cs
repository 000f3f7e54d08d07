using Assets.Scripts.SuperUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;




/// <summary>
/// Declared outside the namespace, so it needs no namespace import.
/// </summary>
[Serializable]
public class OneArgEvent : UnityEvent<int>
{

}

/// <summary>
/// A group of toggles of which one is on; onChange tells the index turned on.
/// </summary>
public class SuperToggleGroup : SuperUIBase
{
    public OneArgEvent onChange;
    private int index = -1;

    /// <summary>
    /// Turns on the toggle at the index; onChange is raised only when the index changes.
    /// </summary>
    public int TurnOnByIndex
    {
        set
        {
            if (index == value)
            {
                return;
            }
            index = value;
            onChange.Invoke(value);
        }
    }
}

namespace Assets.Scripts.SuperUI
{
    /// <summary>
    /// An on/off switch. A tap, when AlowFun allows, flips IsOn and raises onClick with the new
    /// value.
    /// </summary>
    public class SuperTrigger : SuperUIBase, IPointerClickHandler
    {
        public bool IsOn;
        public TriggerClickEvent onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (AlowFun != null && !AlowFun())
            {
                return;
            }
            IsOn = !IsOn;
            onClick.Invoke(IsOn);
        }
    }

    [Serializable]
    public class TriggerClickEvent : UnityEvent<bool>
    {
    }

}

/*
 * Shared SuperUI types: four expansion directions, a comparer contract that tests a GameObject,
 * and a two-value button state.
 */
using UnityEngine;

namespace Assets.Scripts.SuperUI
{
    public enum ExpansionMode
    {
        Left,
        Right,
        Up,
        Down,
    }

    public interface ISupperLayoutComparer
    {
        bool SortCompear(GameObject compearObj);
    }

    public enum SupperButtonState
    {
        Normal,
        Failure,
    }
}

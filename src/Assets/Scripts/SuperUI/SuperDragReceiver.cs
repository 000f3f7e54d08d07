/*
 * A drop target for SuperDrag. While enabled, it sits in a static list kept in ascending sort
 * order. SuperDrag calls TouchTest on it with the pointer position, then DargEnter, DragExit or
 * DragDown. The isEnter flag makes onEnter and onExit fire once per crossing rather than on every
 * drag frame.
 */
using Assets.Scripts.SuperUI;
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.SuperUI
{
    [Serializable]
    public class EventWithDrag : UnityEvent<SuperDrag>
    {

    }
    public class SuperDragReceiver : MonoBehaviour
    {
        /// <summary>
        /// Shared by all receivers and ordered by sort, so lower sort values are tested first and
        /// can occlude higher ones.
        /// </summary>
        public static List<SuperDragReceiver> allReceivers = new List<SuperDragReceiver>();
        public int sort;
        public bool occlusion;
        private RectTransform rect;

        public EventWithDrag onEnter;
        public EventWithDrag onExit;
        public EventWithDrag onDrop;
        bool isEnter;


        /// <summary>
        /// Inserts before the first receiver with a strictly greater sort, so equal sorts keep
        /// enabling order. Example: with sorts [1, 3], enabling a 3 appends it after the existing
        /// 3.
        /// </summary>
        private void OnEnable()
        {
            for (int i = 0; i < allReceivers.Count; i++)
            {
                if (sort < allReceivers[i].sort)
                {
                    allReceivers.Insert(i, this);
                    return;
                }
            }
            allReceivers.Add(this);
        }

        void OnDisable()
        {
            allReceivers.Remove(this);
        }
        /// <summary>
        /// Bounds come from world position, sizeDelta and pivot, ignoring scale, and edges count as
        /// inside. Example: position (100, 50), size (40, 20), pivot (0.5, 0.5) gives x 80..120 and
        /// y 40..60.
        /// </summary>
        public bool TouchTest(Vector2 pos)
        {
            if (rect == null)
            {
                // Cached on the first call and reused afterwards.
                rect = transform as RectTransform;
            }
            float left = rect.position.x - rect.sizeDelta.x * rect.pivot.x;
            float right = left + rect.sizeDelta.x;
            float bottom = rect.position.y - rect.sizeDelta.y * rect.pivot.y;
            float top = bottom + rect.sizeDelta.y;

            if(pos.x < left || pos.x > right || pos.y < bottom || pos.y > top)
            {
                return false;
            }
            return true;
        }
        public void DargEnter(SuperDrag drag)
        {
            if (!isEnter)
            {
                isEnter = true;
                onEnter.Invoke(drag);
            }
        }
        public void DragExit(SuperDrag drag)
        {
            if (isEnter)
            {
                isEnter = false;
                onExit.Invoke(drag);
            }
        }
        public void DragDown(SuperDrag drag)
        {
            // A drop ends the crossing, so the next drag over this receiver enters it again.
            isEnter = false;
            onDrop.Invoke(drag);
        }
    }

}

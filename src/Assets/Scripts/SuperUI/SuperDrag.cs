/*
 * A draggable UI element that, once SuperUIBase.AlowFun allows a gesture, raises its own drag
 * events and drives every enabled SuperDragReceiver through the static
 * SuperDragReceiver.allReceivers list. OnBeginDrag decides whether the gesture is allowed, and
 * OnDrag and OnEndDrag do nothing for a refused one. During the drag, receivers are visited in
 * list order: those under the pointer are entered until an occluding one is reached, and the rest
 * are exited. On release, the receivers under the pointer up to and including the first occluding
 * one get DragDown, and the same list goes to onDropTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.SuperUI
{
    [Serializable]
    public class StartDragEvent : UnityEvent<PointerEventData>
    {
    }
    [Serializable]
    public class DragEvent : UnityEvent<PointerEventData>
    {
    }
    [Serializable]
    public class EndDragEvent : UnityEvent<PointerEventData>
    {
    }
    [Serializable]
    public class DropEvent : UnityEvent<List<SuperDragReceiver>>
    {
    }

    public class SuperDrag : MonoBehaviour, IDragHandler, IEndDragHandler,IBeginDragHandler
    {
        public StartDragEvent onStartDrag;
        public DragEvent onDrag;
        public DragEvent onEndDrag;
        public DropEvent onDropTo;
        /// <summary>
        /// Decided once per gesture in OnBeginDrag, so OnDrag and OnEndDrag follow that one verdict
        /// even if AlowFun changes mid-drag.
        /// </summary>
        private bool dragControl;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A null AlowFun counts as permission.
            dragControl = SuperUIBase.AlowFun == null || SuperUIBase.AlowFun();
            if(dragControl == false)
            {
                return;
            }
            onStartDrag.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(dragControl == false)
            {
                return;
            }
            onDrag.Invoke(eventData);
            // Set by the first occluding receiver entered. Receivers later in the list that are
            // under the pointer then get neither DargEnter nor DragExit, so they keep their
            // current state.
            bool occlusion = false;
            foreach(SuperDragReceiver r in SuperDragReceiver.allReceivers)
            {
                if (r.TouchTest(eventData.position))
                {
                    if (!occlusion)
                    {
                        r.DargEnter(this);
                        if (r.occlusion)
                        {
                            occlusion = true;
                        }
                    }
                }
                else
                {
                    r.DragExit(this);
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // A refused gesture ends with no end and no drop either.
            if (dragControl == false)
            {
                return;
            }
            onEndDrag.Invoke(eventData);

            // Built in list order, so the occluding receiver, if one is hit, is the last entry.
            List<SuperDragReceiver> receivers = new List<SuperDragReceiver>();
            foreach (SuperDragReceiver r in SuperDragReceiver.allReceivers)
            {
                if (r.TouchTest(eventData.position))
                {
                    receivers.Add(r);
                    r.DragDown(this);
                    if (r.occlusion)
                    {
                        break;
                    }
                }
            }
            onDropTo.Invoke(receivers);
        }

    }
}

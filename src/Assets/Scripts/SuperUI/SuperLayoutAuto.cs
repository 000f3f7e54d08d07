/*
 * Each frame, stacks this object's child RectTransforms along one axis in the direction of
 * expansionMode and resizes this rect to hold them. RectControl sets the size from the scaled
 * child sizes, intervals and paddings. SortControl reports a change in child count, and only then
 * does Update rebuild the cached child list and reorder it with Sort, using each child's
 * ISupperLayoutComparer. ChildControl then places the children from that cached list. A change
 * that keeps the child count the same therefore leaves the old order in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.SuperUI
{
    public class SuperLayoutAuto : MonoBehaviour
    {
        /// <summary>
        /// Down and Up stack on y, Left and Right on x.
        /// </summary>
        public ExpansionMode expansionMode = ExpansionMode.Down;
        /// <summary>
        /// PaddingTop is the leading offset for every mode, including Left and Right, and both
        /// paddings are added to the size.
        /// </summary>
        public float PaddingTop, PaddingBottom;
        public float interval;
        /// <summary>
        /// Cached, sorted children; entries whose objects were destroyed are dropped in
        /// ChildControl.
        /// </summary>
        private readonly List<RectTransform> rects = new List<RectTransform>();
        int lastChildCount;
        RectTransform rectTransform;


        private void Awake()
        {
            rectTransform = (RectTransform)transform;
        }
        /// <summary>
        /// Resetting the count makes the next Update rebuild and sort the list, unless there are no
        /// children.
        /// </summary>
        private void OnEnable()
        {
            lastChildCount = 0;
            rects.Clear();
        }

        void Update()
        {
            // Sizing runs before placement; both are recomputed every frame.
            RectControl();
            bool needSort = SortControl();
            if (needSort)
            {
                rects.Clear();
                for (int i = 0; i < transform.childCount; i++)
                {
                    rects.Add(transform.GetChild(i) as RectTransform);
                }
                Sort(rects);
            }
            ChildControl(rects);
        }

        void RectControl()
        {
            float total = 0;
            if (expansionMode == ExpansionMode.Left || expansionMode == ExpansionMode.Right)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    total += ((RectTransform)transform.GetChild(i)).sizeDelta.x * transform.GetChild(i).localScale.x + interval;
                }
                // Size is the scaled child sizes plus one interval between each pair, plus both
                // paddings. Example: three children 100 high, interval 10, paddings 5 and 5 gives
                // 330.
                rectTransform.sizeDelta = rectTransform.sizeDelta.SetVectorX(total - interval + PaddingTop + PaddingBottom);
            }
            else
            {
                // Down, Up and any other mode size on height. With no children the size is just
                // the paddings minus one interval.
                for (int i = 0; i < transform.childCount; i++)
                {
                    total += ((RectTransform)transform.GetChild(i)).sizeDelta.y * transform.GetChild(i).localScale.y + interval;
                }
                rectTransform.sizeDelta = rectTransform.sizeDelta.SetVectorY(total - interval + PaddingTop + PaddingBottom);
            }
        }

        bool SortControl()
        {
            if (transform.childCount != lastChildCount)
            {
                lastChildCount = transform.childCount;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the list, moving a running offset from this object's local origin. The first child
        /// is offset by its extent on the leading side of its pivot, so its leading edge lands at
        /// the padding. Each later child adds the previous child's trailing extent, its own leading
        /// extent, and the interval. Example for Down: two children 100 high, pivot 0.5, scale 1,
        /// interval 10, PaddingTop 5 give y −55 and −165.
        /// </summary>
        void ChildControl(List<RectTransform> rects)
        {
            float total = 0;
            for (int i = 0; i < rects.Count; i++)
            {
                // Unity's null check also catches destroyed children. Stepping i back keeps the
                // index on the element that slides into this slot.
                if (rects[i] == null)
                {
                    rects.RemoveAt(i--);
                    continue;
                }
                float interval = 0;
                if (expansionMode == ExpansionMode.Down)
                {
                    if (i > 0)
                    {
                        interval = rects[i - 1].sizeDelta.y * rects[i - 1].pivot.y * (rects[i - 1].transform).localScale.y + rects[i].sizeDelta.y * (1 - rects[i].pivot.y) * rects[i].transform.localScale.y + this.interval;
                    }
                    else
                    {
                        interval = rects[i].sizeDelta.y * (1 - rects[i].pivot.y) * rects[i].transform.localScale.y;
                    }

                    total -= interval;
                    rects[i].transform.localPosition = rects[i].transform.localPosition.SetVectorY(total - PaddingTop);
                }
                else if (expansionMode == ExpansionMode.Up)
                {
                    if (i > 0)
                    {
                        interval = rects[i - 1].sizeDelta.y * (1 - rects[i - 1].pivot.y) * rects[i - 1].transform.localScale.y + rects[i].sizeDelta.y * (rects[i].pivot.y) * rects[i].transform.localScale.y + this.interval;
                    }
                    else
                    {
                        interval = rects[i].sizeDelta.y * (rects[i].pivot.y) * rects[i].transform.localScale.y;
                    }

                    total += interval;
                    rects[i].transform.localPosition = rects[i].transform.localPosition.SetVectorY(total + PaddingTop);
                }
                else if (expansionMode == ExpansionMode.Left)
                {
                    if (i > 0)
                    {
                        interval = rects[i - 1].sizeDelta.x * rects[i - 1].pivot.x * rects[i - 1].transform.localScale.x + rects[i].sizeDelta.x * (1 - rects[i].pivot.x) * rects[i].transform.localScale.x + this.interval;
                    }
                    else
                    {
                        interval = rects[i].sizeDelta.x * (1 - rects[i].pivot.x) * rects[i].transform.localScale.x;
                    }

                    total -= interval;
                    rects[i].transform.localPosition = rects[i].transform.localPosition.SetVectorX(total - PaddingTop);
                }
                else if (expansionMode == ExpansionMode.Right)
                {
                    if (i > 0)
                    {
                        interval = rects[i - 1].sizeDelta.x * (1 - rects[i - 1].pivot.x) * rects[i - 1].transform.localScale.x + rects[i].sizeDelta.x * (rects[i].pivot.x) * rects[i].transform.localScale.x + this.interval;
                    }
                    else
                    {
                        interval = rects[i].sizeDelta.x * (rects[i].pivot.x) * rects[i].transform.localScale.x;
                    }

                    total += interval;
                    rects[i].transform.localPosition = rects[i].transform.localPosition.SetVectorX(total + PaddingTop);
                }
            }
            
        }

        /// <summary>
        /// Bubble sort: SortCompear returning true for the next sibling swaps the pair, and a pass
        /// with no swap ends the sort. A child without a comparer ends the current pass and moves
        /// the start index of later passes up by one.
        /// </summary>
        void Sort(List<RectTransform> objs)
        {
            bool flag = true;
            int ignore = 0 ;
            for (int i = 0; i < objs.Count && flag; i++)
            {
                flag = false;
                for (int j = ignore; j < objs.Count - 1 - i; j++)
                {
                    ISupperLayoutComparer compear = objs[j].GetComponent<ISupperLayoutComparer>();
                    if (compear == null)
                    {
                        flag = true;
                        ignore++;
                        break;
                    }
                    else if(compear.SortCompear(objs[j + 1].gameObject))
                    {
                        objs.Swap(j, j + 1);
                        flag = true;
                    }
                    
                }
            }
        }
    }
}

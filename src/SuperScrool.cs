/*
 * Lets a single-axis ScrollRect sit inside a parent ScrollRect that scrolls the other way. At drag
 * start it compares the drag's horizontal and vertical travel since the press. It then enables
 * whichever of the two scrolls along the larger axis and passes the drag events on to the parent.
 * Without a parent it switches its own axis to the larger one instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[RequireComponent(typeof(ScrollRect))]
public class SuperScrool : MonoBehaviour,IDragHandler, IBeginDragHandler, IEndDragHandler
{

    public ScrollRect parentScrollRect;
    public bool autoGetParentScroll;

    ScrollRect thisScrollRect;
    bool isHorizontal;


    private void Awake()
    {
        thisScrollRect = GetComponent<ScrollRect>();
        if (parentScrollRect != null)
        {
            SetParent();
        }
    }

    void SetParent()
    {
        if (thisScrollRect.horizontal && !thisScrollRect.vertical)
        {
            isHorizontal = true;
        }
        else if (!thisScrollRect.horizontal && thisScrollRect.vertical)
        {
            isHorizontal = false;
        }
        else
        {
            // A child with both axes or none cannot be matched to an opposite parent axis.
            throw new System.ArgumentException("ScrollRect只能有一个滑动方向");
        }

        parentScrollRect.horizontal = !isHorizontal;
        parentScrollRect.vertical = isHorizontal;
        // The parent starts off, so the child takes drags until OnBeginDrag hands one over.
        parentScrollRect.enabled = false;
    }

    #region 如果嵌套Scroll 这里禁用子类的再激活父类的 省的只能按一个方向滑动
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Looks up the nearest ScrollRect above this one until one is found, then caches it.
        if (parentScrollRect == null && autoGetParentScroll)
        {
            parentScrollRect = SuperTool.GetComponentUpward<ScrollRect>(transform.parent);
            if (parentScrollRect != null)
            {
                SetParent();
            }
        }

        var x = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
        var y = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);

        if (parentScrollRect != null)
        {
            // A tie, with x equal to y, hits this branch first, so the child keeps the drag.
            if ((x >= y && isHorizontal) || (x <= y && !isHorizontal))
            {
                thisScrollRect.enabled = true;
                parentScrollRect.enabled = false;
            }
            else if ((x >= y && !isHorizontal) || (x <= y && isHorizontal))
            {
                thisScrollRect.enabled = false;
                parentScrollRect.enabled = true;
            }
        }
        else
        {
            // A tie here picks vertical.
            if (x > y)
            {
                thisScrollRect.horizontal = true;
                thisScrollRect.vertical = false;
            }
            else
            {
                thisScrollRect.horizontal = false;
                thisScrollRect.vertical = true;
            }
        }
        if (parentScrollRect != null)
        {
            // Forwarded even when the parent was just disabled; ScrollRect's handlers return early
            // while it is inactive, so then only the child moves.
            parentScrollRect.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (parentScrollRect != null)
        {
            parentScrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (parentScrollRect != null)
        {
            parentScrollRect.OnEndDrag(eventData);
        }
    }
    #endregion
}

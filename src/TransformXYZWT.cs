/*
 * Turns the left mouse button into down, up, click, long-click, long-press and drag events and
 * hands them to the ISuperTouchRecever components under the pointer. A helper object created on
 * first use of SuperTouch polls input each frame in Update and calls the private dispatchers. Each
 * dispatcher checks the optional AlowFun gate against downTouch and walks its receivers until one
 * reports Occlusion. downTouch is built at press and reused by every later event of that press,
 * while upTouch is built at release, before the click events that pass it on. The file also holds
 * a five-field generic tuple and two singleton bases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds five values of unrelated types; ToString joins them as "(x,y,z,w,t)" and throws
/// NullReferenceException if any reference-typed field is null.
/// </summary>
public class XYZWT<TYPE1, TYPE2, TYPE3, TYPE4, TYPE5>
{
    public TYPE1 x;
    public TYPE2 y;
    public TYPE3 z;
    public TYPE4 w;
    public TYPE5 t;

    public XYZWT()
    {

    }

    public XYZWT(TYPE1 x, TYPE2 y, TYPE3 z, TYPE4 w, TYPE5 t)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
        this.t = t;
    }

    public override string ToString()
    {
        return "(" + x.ToString() + "," + y.ToString() + "," + z.ToString() + "," + w.ToString() + "," + t.ToString() + ")";
    }
}
/// <summary>
/// Static fields are per closed generic type, so each T has its own flag and instance; the flag is
/// set only by Instance just before new T(), so that one construction passes.
/// </summary>
public abstract class SingleObject<T> where T : new()
{
    protected abstract void Init();

    /// <summary>
    /// A new T() made anywhere else finds the flag false and throws ArgumentException. Init runs
    /// from this base constructor, so it executes before the derived constructor's body.
    /// </summary>
    protected SingleObject()
    {
        if (!alow)
        {
            throw new System.ArgumentException("单利模式不能使用new，使用Instance访问唯一对象\nError@" + typeof(T));
        }
        else
        {
            alow = false;
            Init();
        }
    }

    private static bool alow = false;

    private static T _instance = default(T);
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                alow = true;
                _instance = new T();
            }
            return _instance;
        }
    }
}

/// <summary>
/// The first copy to Awake registers itself; Instance stays null until some copy has woken.
/// </summary>
public abstract class SingleGameObject<T> : MonoBehaviour where T : Component
{
    protected abstract void Init();

    protected SingleGameObject()
    {
    }

    private static T _instance;
    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // A later copy whose registered instance is still alive logs a warning and destroys its
        // whole GameObject, not just this component, and never runs Init.
        if (_instance != null && _instance.gameObject != null)
        {
            Debug.LogWarning("出现多个对象\nError@" + typeof(T));
            Destroy(gameObject);
            return;
        }
        else
        {
            _instance = GetComponent<T>();
            Init();
        }
    }
}

public static class SuperTouch
{
    // 设置限制函数。控制什么时候检测点击
    public static SuperTouch.TouchLimit AlowFun;

    private static bool MouseDown
    {
        get
        {
            return Input.GetMouseButton(0);
        }
    }

    private static Vector2 GetMousePositon
    {
        get
        {
            return MouseWorldPosition();
        }
    }


    /// <summary>
    /// Input.mousePosition has depth 0, so the world point is taken at the camera's own depth,
    /// which is the point under the cursor for an orthographic 2D camera.
    /// </summary>
    public static Vector2 MouseWorldPosition(Camera cam = null)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        Vector2 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);
        return mousePosition;
    }

    // 长按判断时间
    private const float LongPressWaitTime = 0.5f;

    // 拖拽判断长度
    private const float DragLimit = 0.07f;

    /// <summary>
    /// downTouch is replaced at each press and read by every event until the next press; upTouch is
    /// replaced at each release.
    /// </summary>
    private static TouchInfrom downTouch;
    private static TouchInfrom upTouch;

    /// <summary>
    /// Runs once, on first use of any SuperTouch member, so input is tracked only after code
    /// touches SuperTouch.
    /// </summary>
    static SuperTouch()
    {
        // 助手游戏对象
        GameObject helper = new GameObject("SuperTouchHelper");
        helper.AddComponent<SuperTouchHelper>();
    }

    // 助手游戏对象类
    private class SuperTouchHelper : SingleGameObject<SuperTouchHelper>
    {
        protected override void Init()
        {
            // Keeps the helper across scene loads; the static constructor never runs again to
            // recreate it.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Seconds held without dragging; 0 means no press in progress, so it also marks the first
        /// frame of a press.
        /// </summary>
        private float pressTime;
        private bool longPressActive = false;
        private bool dragActive = false;
        private bool mouseDown = false;
        private Vector2 downPos;

        // 起始拖动点
        private Vector2 dragStartPos;

        private void Update()
        {
            if (MouseDown)
            {
                // 第一次调用
                if (pressTime == 0f)
                {
                    // pressTime becomes nonzero further down in this same frame, so this branch
                    // repeats only if the added delta was zero.
                    downPos = GetMousePositon;
                    OnMouseDown();
                    mouseDown = true;
                }
                else if (!dragActive)
                {
                    float dis = Vector2.Distance(downPos, GetMousePositon);
                    if (dis >= DragLimit) // 判断拖拽条件
                    {
                        // Offsets count from where the threshold was crossed, not from the press:
                        // press at (0,0), crossing at (0.1,0), pointer at (0.3,0) gives offset
                        // (0.2,0).
                        dragStartPos = GetMousePositon;
                        dragActive = true;
                    }
                }
                if (dragActive) // 正在拖拽则dragActive为真
                {
                    OnDrag(GetMousePositon - dragStartPos); // 传出偏移量
                }
                else
                {
                    // The timer stops growing once dragging starts, which blocks a later long
                    // press; a press that has already long-pressed can still turn into a drag.
                    pressTime += SuperTimer.DeltaTime;
                    if (pressTime > LongPressWaitTime && !longPressActive) // 满足长按时间，执行长按回调函数
                    {
                        longPressActive = true;
                        OnLongPress();
                    }
                }
            }
            else
            {
                if (mouseDown) // 抬起判断
                {
                    // This runs before OnClick or OnLongClick so upTouch is already built when
                    // they pass it to receivers.
                    OnMouseUp();
                    mouseDown = false;
                }
                // A dragged press gives no click. Held 0.3s gives OnClick; held 0.8s gives
                // OnLongPress during the hold and OnLongClick on release.
                if (pressTime > 0 && !dragActive) // 点击判断
                {
                    if (pressTime > LongPressWaitTime)
                    {
                        OnLongClick();
                    }
                    else
                    {
                        OnClick();
                    }
                }
                pressTime = 0;
                dragActive = longPressActive = false;
            }
        }
    }

    // 点击判断
    private static List<GameObject> GetObject()
    {
        // A zero-length ray returns every 2D collider overlapping the pointer, one hit per
        // collider.
        RaycastHit2D[] touchHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        List<GameObject> objs = touchHits.Select(hit => hit.collider.gameObject).ToList();
        return objs;
    }

    // 判断接收器(实现了接口的物体)
    private static List<ISuperTouchRecever> GetRecver()
    {
        RaycastHit2D[] touchHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        List<ISuperTouchRecever> recevers = touchHits.Select(hit => hit.collider.gameObject.GetComponent<ISuperTouchRecever>()).Where(r => r != null).ToList();
        return recevers;
    }


    // 回调

    // 按下时回调。最优先接收器。
    private static void OnMouseDown()
    {
        List<GameObject> objs = GetObject();
        // downTouch is replaced even when AlowFun rejects, so the matching mouse-up still reaches
        // its receivers.
        downTouch = new TouchInfrom(objs.ToArray(), Input.mousePosition);
        if (AlowFun != null)
        {
            if (!AlowFun(downTouch))
            {
                return;
            }
        }
        // Several touched objects can map to one receiver; the list makes each receiver get the
        // call once, and a receiver with Occlusion set ends the walk for those after it.
        List<ISuperTouchRecever> revs = new List<ISuperTouchRecever>();
        // 按下和抬起的事件都是在downTouch生成后执行的，也只会执行 downTouch中所有接收器的方法
        foreach (var rev in downTouch.AllRecever)
        {
            if (!revs.Contains(rev))
            {
                revs.Add(rev);
                rev.On_MouseDown(downTouch);
            }
            if (rev.Occlusion)
            {
                break;
            }
        }
    }

    // 抬起时回调
    private static void OnMouseUp()
    {
        List<GameObject> objs = GetObject();
        upTouch = new TouchInfrom(objs.ToArray(), Input.mousePosition);
        // Ungated and without dedupe or Occlusion: a receiver reached through two touched objects
        // gets On_MouseUp twice.
        foreach (var rev in downTouch.AllRecever)
        {
            rev.On_MouseUp(upTouch);
        }
    }


    public delegate void TouchCallback(TouchInfrom tf);

    /// <summary>
    /// 点击时调用。手指从点击开始，抬起时调用
    /// </summary>
    private static void OnClick()
    {
        if (AlowFun != null)
        {
            if (!AlowFun(downTouch))
            {
                return;
            }
        }
        // Receivers come from the press snapshot, but they are handed upTouch, so positions are
        // from the release.
        List<ISuperTouchRecever> revs = new List<ISuperTouchRecever>();
        foreach (var rev in downTouch.AllRecever)
        {
            if (!revs.Contains(rev))
            {
                revs.Add(rev);
                rev.On_Click(upTouch);
            }
            if (rev.Occlusion) // true表示不向下传播，false表示向下继续传播。
            {
                break;
            }
        }
    }

    /// <summary>
    /// 长按完毕后回调
    /// </summary>
    private static void OnLongClick()
    {
        if (AlowFun != null)
        {
            if (!AlowFun(downTouch))
            {
                return;
            }
        }
        // Same walk as OnClick, reached when the hold lasted longer than LongPressWaitTime.
        List<ISuperTouchRecever> revs = new List<ISuperTouchRecever>();
        foreach (var rev in downTouch.AllRecever)
        {
            if (!revs.Contains(rev))
            {
                revs.Add(rev);
                rev.On_LongClick(upTouch);
            }
            if (rev.Occlusion)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 按住时间超过设定值时回调一次
    /// </summary>
    private static void OnLongPress()
    {
        if (AlowFun != null)
        {
            if (!AlowFun(downTouch))
            {
                return;
            }
        }
        // Passes downTouch since nothing is released yet; longPressActive limits this to one call
        // per press.
        List<ISuperTouchRecever> revs = new List<ISuperTouchRecever>();
        foreach (var rev in downTouch.AllRecever)
        {
            if (!revs.Contains(rev))
            {
                revs.Add(rev);
                rev.On_LongPress(downTouch);
            }
            if (rev.Occlusion)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 拖动时回调
    /// </summary>
    /// <param name="offest">从开始拖动点计算的世界坐标偏移量</param>
    private static void OnDrag(Vector2 offest)
    {
        if (AlowFun != null)
        {
            if (!AlowFun(downTouch))
            {
                return;
            }
        }
        // Change since the last allowed drag frame: stored (0.2,0), new (0.5,0.1) gives (0.3,0.1).
        // The first drag frame gives zero. Frames rejected by AlowFun return before this, so the
        // next allowed frame's delta covers them.
        downTouch.DetlaOffest = offest - downTouch.DragOffest;
        downTouch.DragOffest = offest;
        List<ISuperTouchRecever> revs = new List<ISuperTouchRecever>();
        foreach (var rev in downTouch.AllRecever)
        {
            if (!revs.Contains(rev))
            {
                revs.Add(rev);
                rev.On_Drag(downTouch);
            }
            if (rev.Occlusion)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Returning false drops the event being checked.
    /// </summary>
    public delegate bool TouchLimit(TouchInfrom tf);

}

public class TouchInfrom
{
    private readonly Vector2 mousPosition;
    private readonly Dictionary<GameObject, ISuperTouchRecever> touchDic = new Dictionary<GameObject, ISuperTouchRecever>();

    /// <summary>
    /// Objects with no receiver stay in Touches but get no entry in touchDic. Dictionary.Add throws
    /// ArgumentException if one GameObject appears twice in touches.
    /// </summary>
    public TouchInfrom(GameObject[] touches, Vector2 mousPosition)
    {
        Touches = touches;
        this.mousPosition = mousPosition;
        foreach (var item in touches)
        {
            var recever = SuperTool.GetComponentUpward<ISuperTouchRecever>(item.transform);
            if (recever != null)
            {
                touchDic.Add(item, recever);
            }
        }
    }

    // 触摸对象
    public GameObject[] Touches { get; private set; }
    // 单个对象
    public GameObject Touch { get; set; }
    // 所有接受器
    public ISuperTouchRecever[] AllRecever
    {
        get
        {
            // Builds a new array on each call; a receiver shared by several touched objects
            // appears once per object.
            return touchDic.Values.ToArray();
        }
    }

    // 拖拽偏移
    public Vector2 DragOffest { get; set; }
    // 增量偏移
    public Vector2 DetlaOffest { get; set; }

    // 鼠标屏幕坐标
    public Vector2 ScreenPosition
    {
        get
        {
            return mousPosition;
        }
    }

    // 是否是指定父物体下的游戏对象被点击
    public bool ChildTouched(Transform father)
    {
        // IsChildOf is also true for father itself, and for descendants at any depth.
        return Touches.Any(touch => touch.transform.IsChildOf(father));
    }

    // 返回指定脚本绑定的游戏对象
    public GameObject FirstTouchGameObject(ISuperTouchRecever recever)
    {
        // Returns null if no touched object maps to recever.
        return touchDic.Where(pair => pair.Value == recever).Select(pair => pair.Key).FirstOrDefault();
    }

    // 返回挂载指定脚本的所有游戏对象
    public GameObject[] AllTouchGameObject(ISuperTouchRecever recever)
    {
        // Returns an empty array if no touched object maps to recever.
        return touchDic.Where(pair => pair.Value == recever).Select(pair => pair.Key).ToArray();
    }

    // 鼠标在世界坐标系中的位置
    public Vector2 WorldPosition(Camera cam = null)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        // Same depth-0 conversion as MouseWorldPosition, but from the position stored when this
        // snapshot was made, not the current mouse.
        Vector2 mousePosition = cam.ScreenToWorldPoint(mousPosition);
        return mousePosition;
    }
}

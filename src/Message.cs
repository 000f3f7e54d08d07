/*
 * Implements a keyed publish/subscribe hub. Listeners live in MessengerInternal.EventTable, keyed
 * by an enum value or a non-empty string, as MsgBody entries sorted by ascending orderIndex;
 * delegates that share an order are combined into one entry. The MessengerCenter classes are typed
 * front ends whose generic arity fixes the argument count. Their Post methods take a flattened
 * snapshot of the listeners, call each one in order, and unregister any whose CheckDelegate()
 * fails. MessengeBulider records each listener it adds so that RemoveAllListener or DestroySelf
 * can unregister them together, after which the builder refuses further use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// One slot in an event's ordered list. orderIndex is the sort key, and callback may be a multicast
/// delegate holding every listener added with that order. The hub sets callback to null when the
/// slot's last listener is removed, which is the signal for OnListenerRemoved to drop the slot.
/// </summary>
public class MsgBody
{
    public int orderIndex;
    public Delegate callback;
    private MsgBody() { }
    public MsgBody(Delegate callback, int orderIndex)
    {
        this.callback = callback;
        this.orderIndex = orderIndex;
    }
}

/// <summary>
/// Storage and bookkeeping behind every MessengerCenter variant. All arities write into the same
/// EventTable, so one key can hold listeners of different delegate types; a mismatch only surfaces
/// when a Post casts them.
/// </summary>
internal static class MessengerInternal
{
    /// <summary>
    /// Maps an event key to its MsgBody list, kept in ascending orderIndex with at most one body
    /// per order value. A key stays present only while its list is non-empty, because
    /// OnListenerRemoved deletes it together with the last body.
    /// </summary>
    public static readonly Dictionary<object, List<MsgBody>> EventTable =
        new Dictionary<object, List<MsgBody>>();

    public class BroadcastException : Exception
    {

        public BroadcastException(string msg) : base(msg) { }
    }
    public class ListenerException : Exception
    {
        public ListenerException(string msg) : base(msg) { }
    }
    public class EventTypeException : Exception
    {
        public EventTypeException(string msg) : base(msg) { }
    }

    /// <summary>
    /// 监听数量统计
    /// </summary>
    public static int CheckEventCount
    {
        get
        {
            // Counts individual delegates, not bodies. For example, one body combining two
            // delegates plus another holding one gives 2 + 1 = 3.
            return EventTable.Sum(v => v.Value.Sum(x => x.callback.GetInvocationList().Length));
        }
    }

    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="callback"></param>
    /// <param name="orderIndex"></param>
    public static void AddListener(object eventType, Delegate callback, int orderIndex)
    {
        // Null, empty strings and any other key type are rejected before the table is touched, so
        // an invalid key never creates an entry.
        CheckEventType(eventType);
        // Adding and removing both lock the table itself. GetInvocationList and OnBroadcasting
        // read it without taking this lock.
        lock (EventTable)
        {
            //不存在
            if (!EventTable.ContainsKey(eventType))
            {
                EventTable.Add(eventType, new List<MsgBody>());
            }

            // A new or empty list needs no ordering, so its first body is appended directly. Later
            // adds either merge into the body with the same order or insert a new body in sorted
            // position.
            var callList = EventTable[eventType];
            //为空时,无视监听顺序直接添加
            if (callList.Count <= 0)
            {
                MsgBody body = new MsgBody(callback, orderIndex);
                callList.Add(body);
                return;
            }
            //查到匹配的索引
            MsgBody findbody = callList.Find(body => body.orderIndex == orderIndex);
            if (findbody == null)//链表中不存在具有相同index的msg message
            {
                MsgBody body = new MsgBody(callback, orderIndex);
                // Keeps the list ascending. The two end checks avoid a search, and the middle case
                // inserts before the first body with a larger order. Example: orders 0, 5 and 10,
                // then add 7. FindIndex returns 2 (the body with 10), giving 0, 5, 7, 10. An equal
                // order cannot reach this branch because it was merged instead.
                if (orderIndex <= callList[0].orderIndex)
                {
                    callList.Insert(0, body);
                }
                else if (orderIndex > callList[callList.Count - 1].orderIndex)
                {
                    callList.Add(body);
                }
                else
                {
                    int findIndex = callList.FindIndex(x => x.orderIndex >= orderIndex);
                    callList.Insert(findIndex, body);
                }
            }
            else//链表中已经保存列相同的index
            {
                // Listeners with the same order run in the order they were combined.
                // Delegate.Combine throws ArgumentException when the existing and new delegates
                // differ in type, so one order slot cannot mix signatures.
                findbody.callback = Delegate.Combine(findbody.callback, callback);
            }
        }

    }

    /// <summary>
    /// 检查监听
    /// </summary>
    /// <param name="eventType"></param>
    static void CheckEventType(object eventType)
    {
        //枚举形参类型，校验必须为枚举
        if (eventType is Enum)
        {
            return;
        }
        // Any enum value passes. Otherwise the key must be a non-empty string: a non-string makes
        // the as-cast yield null, so IsNullOrEmpty is true and the method throws.
        string type = eventType as string;
        if (!string.IsNullOrEmpty(type))
        {
            return;
        }

        throw new EventTypeException("监听类型只支持枚举与字符串，且不能为空");
    }

    public static void RemoveListener(object eventType, Delegate handler)
    {
        lock (EventTable)
        {
            // OnListenerRemoving throws ListenerException for an unknown key or handler before
            // anything changes, so a failed removal leaves the table as it was.
            MsgBody body = OnListenerRemoving(eventType, handler);
            // Delegate.Remove takes out only the last matching occurrence, so a handler combined
            // twice stays registered once. A null result means the body is now empty.
            body.callback = Delegate.Remove(body.callback, handler);
            OnListenerRemoved(eventType, body);
        }
    }

    /// <summary>
    /// 获取调用委托
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="eventType"></param>
    /// <returns></returns>
    public static T[] GetInvocationList<T>(object eventType)
    {
        // Flattens the bodies into single delegates in list order. Callers therefore receive
        // listeners sorted by orderIndex, and ties in the order they were combined. The result is
        // a new array, so listeners added or removed while a Post runs only affect later posts.
        if (EventTable.TryGetValue(eventType, out List<MsgBody> mbodys))
        {
            List<T> callList = new List<T>();
            try
            {
                foreach (var body in mbodys)
                {
                    // AddRange enumerates the lazy Cast<T> inside the try. Any listener whose
                    // delegate type is not T throws here and is reported as a signature mismatch
                    // for the event.
                    callList.AddRange(body.callback.GetInvocationList().Cast<T>());
                }
            }
            catch
            {
                throw CreateBroadcastSignatureException(eventType);
            }
            return callList.ToArray();
        }
        // An unknown key yields an empty array, so a post with no listeners simply calls nothing.
        return new T[0];
    }
    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="listenerBeingRemoved"></param>
    /// <returns></returns>
    public static MsgBody OnListenerRemoving(object eventType, Delegate listenerBeingRemoved)
    {
        if (EventTable.ContainsKey(eventType))
        {
            // Picks the body whose invocation list contains the handler. Delegate equality
            // compares target and method, so a separately created delegate for the same method on
            // the same object also matches.
            MsgBody mbody = EventTable[eventType].Find(body => body.callback.GetInvocationList().Contains(listenerBeingRemoved));
            if (mbody == null)
            {
                throw new ListenerException(string.Format("移除了不存在的消息<{0}>", eventType));
            }
            if (mbody.callback.GetType() != listenerBeingRemoved.GetType())
            {
                throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, mbody.GetType().Name, listenerBeingRemoved.GetType().Name));
            }
            return mbody;
        }
        throw new ListenerException(string.Format("移除了不存在的消息<{0}>", eventType));
    }
    /// <summary>
    /// 监听移除后
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="body"></param>
    public static void OnListenerRemoved(object eventType, MsgBody body)
    {
        // Runs inside the caller's lock. The body is dropped only once its last delegate is gone,
        // and the key is dropped with the last body, so ContainsKey in OnBroadcasting means the
        // event still has listeners.
        if (body.callback == null)
        {
            EventTable[eventType].Remove(body);
            if (EventTable[eventType].Count <= 0)
            {
                EventTable.Remove(eventType);
            }
        }
    }

    /// <summary>
    /// 监听消息广播
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="mode"></param>
    public static void OnBroadcasting(object eventType, MessengerMode mode)
    {
        // Only REQUIRE_LISTENER mode checks anything. Because emptied keys are removed, an event
        // whose listeners have all been removed also throws in that mode.
        if (mode == MessengerMode.REQUIRE_LISTENER && !EventTable.ContainsKey(eventType))
        {
            throw new BroadcastException(string.Format("没有对事件<{0}>的监听", eventType));
        }
    }

    /// <summary>
    /// 生产广播异常
    /// </summary>
    /// <param name="eventType"></param>
    /// <returns></returns>
    public static BroadcastException CreateBroadcastSignatureException(object eventType)
    {
        return new BroadcastException(string.Format("发送的消息<{0}>，其监听方法与发送消息参数类型不一致", eventType));
    }

}
/// <summary>
/// Groups listeners by owner. Each AddListener records the event key and handler in msgList before
/// forwarding to the matching MessengerCenter, so RemoveAllListener can undo them as a set.
/// Builders made by Create are also registered in AllBulider under their mark.
/// </summary>
public class MessengeBulider
{
    public class MessengerBuilderException : System.Exception
    {
        public MessengerBuilderException()
        {
        }

        public MessengerBuilderException(string msg) : base(msg) { }
    }
    /// <summary>
    /// Static registry from mark to builder. An entry lasts until Remove or DestroySelf takes it
    /// out.
    /// </summary>
    readonly static Dictionary<object, MessengeBulider> AllBulider = new Dictionary<object, MessengeBulider>();

    readonly List<XY<object, Delegate>> msgList = new List<XY<object, Delegate>>();
    /// <summary>
    /// Cleared by DestroySelf; from then on LegalityCheck makes every add or removal on this
    /// builder throw.
    /// </summary>
    bool active = true;
    public MessengeBulider() { }

    /// <summary>
    /// 创建
    /// </summary>
    /// <param name="mark"></param>
    /// <returns></returns>
    public static MessengeBulider Create(object mark)
    {
        // A duplicate mark throws instead of replacing the earlier builder, so the earlier builder
        // stays registered and reachable through its mark.
        if (AllBulider.ContainsKey(mark))
        {
            throw new MessengerBuilderException("MessengeBulider生成mark重复：" + mark);
        }
        MessengeBulider makeObj = new MessengeBulider();

        AllBulider.Add(mark, makeObj);
        return makeObj;
    }
    /// <summary>
    /// 移除
    /// </summary>
    /// <param name="mark"></param>
    public static void Remove(object mark)
    {
        if (AllBulider.ContainsKey(mark))
        {
            // Passes the known mark to DestroySelf, which skips its reverse lookup. An unknown
            // mark only logs a warning.
            AllBulider[mark].DestroySelf(mark);
        }
        else
        {
            Debug.LogWarning("MessengeBulider移除不存在的mark：" + mark);
        }
    }

    #region AddListener
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener(object eventType, Action handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        // The hub is called only when msgList does not already contain this entry, which keeps the
        // record and the hub registrations in step.
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<TReturn>(object eventType, Func<TReturn> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T>(object eventType, Action<T> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            // Only the parameter types are forwarded as class type arguments; the Action overload
            // of MessengerCenter<T> is chosen from the handler's type.
            MessengerCenter<T>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, TReturn>(object eventType, Func<T, TReturn> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            // Func handlers go through the same MessengerCenter<T> as Action handlers, and its
            // AddListener<TReturn> overload infers TReturn from the handler.
            MessengerCenter<T>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U>(object eventType, Action<T, U> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U, TReturn>(object eventType, Func<T, U, TReturn> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="V"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U, V>(object eventType, Action<T, U, V> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U, V>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="V"></typeparam>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U, V, TReturn>(object eventType, Func<T, U, V, TReturn> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U, V>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="V"></typeparam>
    /// <typeparam name="W"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U, V, W>(object eventType, Action<T, U, V, W> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U, V, W>.AddListener(eventType, handler, order);
        }
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="V"></typeparam>
    /// <typeparam name="W"></typeparam>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    /// <param name="order"></param>
    public void AddListener<T, U, V, W, TReturn>(object eventType, Func<T, U, V, W, TReturn> handler, int order = 0)
    {
        LegalityCheck();
        XY<object, Delegate> xy = new XY<object, Delegate>(eventType, handler);
        if (!msgList.Contains(xy))
        {
            msgList.Add(xy);
            MessengerCenter<T, U, V, W>.AddListener(eventType, handler, order);
        }
    }

    #endregion
    /// <summary>
    /// 全部移除
    /// </summary>
    public void RemoveAllListener()
    {
        // Because this checks active, calling RemoveAllListener after DestroySelf throws
        // MessengerBuilderException.
        LegalityCheck();
        // A recorded pair may no longer be registered in the hub, for instance when a Post dropped
        // it after CheckDelegate failed; it is skipped, and the others are still removed.
        msgList.ForEach(xy =>
        {
            try
            {
                MessengerInternal.RemoveListener(xy.x, xy.y);
            }
            catch (MessengerInternal.ListenerException)
            {
            }
        });
        // The record is emptied even for entries that failed to unregister, so a later call does
        // not retry them.
        msgList.Clear();
    }
    /// <summary>
    /// 销毁
    /// </summary>
    public void DestroySelf(object key = null)
    {
        // Listeners are removed while the builder is still active, since RemoveAllListener calls
        // LegalityCheck itself. This also means a second DestroySelf throws.
        RemoveAllListener();
        active = false;
        // Without a key, the registry is scanned for the entry holding this exact instance. A
        // builder made with the public constructor is never found, so nothing is removed from the
        // registry.
        if (key == null)
        {
            foreach (var k in AllBulider)
            {
                if (k.Value == this)//引用相等
                {
                    key = k.Key;
                }
            }
        }
        if (key != null)
        {
            try
            {
                AllBulider.Remove(key);
            }
            catch (Exception)
            {
                throw new MessengerBuilderException("MessengeBulider移除了不存在的mark：" + key);
            }
        }
    }

    private void LegalityCheck()
    {
        if (!active)
        {
            throw new MessengerBuilderException("已经销毁的MessengerBuilder不能再进行操作！");
        }
    }
}

/// <summary>
/// 消息中心
/// </summary>
public static class MessengerCenter
{
    #region AddListener
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    public static void AddListener(object eventType, Action handler, int order = 0)
    {
        // The handler reaches the hub typed as Delegate; key validation and ordering happen in
        // MessengerInternal.AddListener.
        MessengerInternal.AddListener(eventType, handler, order);
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void AddListener<TReturn>(object eventType, Func<TReturn> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }
    #endregion

    #region RemoveListener
    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener(object eventType, Action handler)
    {
        // Throws ListenerException if the handler is not registered under eventType.
        // MessengeBulider.RemoveAllListener catches that exception; this method lets it propagate.
        MessengerInternal.RemoveListener(eventType, handler);
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener<TReturn>(object eventType, Func<TReturn> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }
    #endregion

    #region PostEvent
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="mode"></param>
    public static void Post(object eventType, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        // A missing listener throws only in REQUIRE_LISTENER mode; in the default mode an event
        // nobody hears passes without effect.
        MessengerInternal.OnBroadcasting(eventType, mode);
        Action[] callList = MessengerInternal.GetInvocationList<Action>(eventType);
        // Listeners run in ascending order. A listener whose CheckDelegate() returns false is not
        // called but unregistered on the spot; that changes the table, not the array being
        // iterated.
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                call();
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="returnCall"></param>
    /// <param name="mode"></param>
    public static void Post<TReturn>(object eventType, Action<TReturn> returnCall, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Every listener on this key must be a Func<TReturn>. An Action registered under the same
        // key makes GetInvocationList throw BroadcastException before any listener runs.
        Func<TReturn>[] callList = MessengerInternal.GetInvocationList<Func<TReturn>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                // returnCall receives each listener's result separately, once per listener and in
                // order. If returnCall's own CheckDelegate() fails, the result is dropped but the
                // listener stays registered.
                TReturn ret = call();
                if (returnCall.CheckDelegate())
                {
                    returnCall(ret);
                }
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    #endregion
}
/// <summary>
/// 消息中心
/// </summary>
public static class MessengerCenter<T>
{
    #region AddListener
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    public static void AddListener(object eventType, Action<T> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void AddListener<TReturn>(object eventType, Func<T, TReturn> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }

    #endregion

    #region RemoveListener

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener(object eventType, Action<T> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener<TReturn>(object eventType, Func<T, TReturn> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }
    #endregion
    #region PostEvent


    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="mode"></param>
    public static void Post(object eventType, T arg1, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Follows the parameterless Post, with arg1 passed unchanged to every listener in turn.
        Action<T>[] callList = MessengerInternal.GetInvocationList<Action<T>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                call(arg1);
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="returnCall"></param>
    /// <param name="mode"></param>
    public static void Post<TReturn>(object eventType, T arg1, Action<TReturn> returnCall, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Listeners must be exactly Func<T, TReturn>; an Action<T> on the same key, or a different
        // T, fails the cast in GetInvocationList.
        Func<T, TReturn>[] callList = MessengerInternal.GetInvocationList<Func<T, TReturn>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                TReturn ret = call(arg1);
                if (returnCall.CheckDelegate())
                {
                    returnCall(ret);
                }
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    #endregion
}
/// <summary>
/// 消息中心
/// </summary>
public static class MessengerCenter<T, U>
{

    #region AddListener
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    public static void AddListener(object eventType, Action<T, U> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void AddListener<TReturn>(object eventType, Func<T, U, TReturn> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }

    #endregion

    #region RemoveListener

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener(object eventType, Action<T, U> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener<TReturn>(object eventType, Func<T, U, TReturn> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }
    #endregion
    #region PostEvent


    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="mode"></param>
    public static void Post(object eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Same snapshot-and-check flow as the other Posts; both arguments go unchanged to every
        // listener in order.
        Action<T, U>[] callList = MessengerInternal.GetInvocationList<Action<T, U>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                call(arg1, arg2);
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="returnCall"></param>
    /// <param name="mode"></param>
    public static void Post<TReturn>(object eventType, T arg1, U arg2, Action<TReturn> returnCall, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Each listener's result goes to returnCall before the next listener runs, so returnCall
        // sees results in ascending orderIndex.
        Func<T, U, TReturn>[] callList = MessengerInternal.GetInvocationList<Func<T, U, TReturn>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                TReturn ret = call(arg1, arg2);
                if (returnCall.CheckDelegate())
                {
                    returnCall(ret);
                }
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    #endregion
}
/// <summary>
/// 消息中心
/// </summary>
public static class MessengerCenter<T, U, V>
{

    #region AddListener
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    public static void AddListener(object eventType, Action<T, U, V> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void AddListener<TReturn>(object eventType, Func<T, U, V, TReturn> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }

    #endregion

    #region RemoveListener

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener(object eventType, Action<T, U, V> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="handler"></param>
    public static void RemoveListener<TReturn>(object eventType, Func<T, U, V, TReturn> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    #endregion
    #region PostEvent


    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="mode"></param>
    public static void Post(object eventType, T arg1, U arg2, V arg3, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // Listeners must have been registered through MessengerCenter<T, U, V> with these exact
        // types, or the cast in GetInvocationList throws BroadcastException.
        Action<T, U, V>[] callList = MessengerInternal.GetInvocationList<Action<T, U, V>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                call(arg1, arg2, arg3);
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="returnCall"></param>
    /// <param name="mode"></param>
    public static void Post<TReturn>(object eventType, T arg1, U arg2, V arg3, Action<TReturn> returnCall, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
    {
        MessengerInternal.OnBroadcasting(eventType, mode);
        // As with the other Func posts, a listener failing CheckDelegate() produces no result for
        // returnCall and is removed instead.
        Func<T, U, V, TReturn>[] callList = MessengerInternal.GetInvocationList<Func<T, U, V, TReturn>>(eventType);
        foreach (var call in callList)
        {
            if (call.CheckDelegate())
            {
                TReturn ret = call(arg1, arg2, arg3);
                if (returnCall.CheckDelegate())
                {
                    returnCall(ret);
                }
            }
            else
            {
                //移除无效监听
                MessengerInternal.RemoveListener(eventType, call);
            }
        }
    }
    #endregion
}

using System;

/// <summary>
/// 消息中心：四个参数的监听，同 MessengerCenter&lt;T, U, V&gt;
/// </summary>
public static class MessengerCenter<T, U, V, W>
{
    /// <summary>
    /// 添加监听
    /// </summary>
    public static void AddListener(object eventType, Action<T, U, V, W> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }

    /// <summary>
    /// 添加监听
    /// </summary>
    public static void AddListener<TReturn>(object eventType, Func<T, U, V, W, TReturn> handler, int order = 0)
    {
        MessengerInternal.AddListener(eventType, handler, order);
    }
}

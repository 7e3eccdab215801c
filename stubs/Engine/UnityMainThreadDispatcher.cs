// Stand-in for the UnityMainThreadDispatcher script: actions queued from any thread run on the
// main thread in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher instance;
    readonly Queue<Action> queue = new Queue<Action>();

    /// <summary>The one in the scene.</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null) throw new InvalidOperationException("No UnityMainThreadDispatcher in the scene.");
        return instance;
    }

    public void Enqueue(Action action)
    {
        lock (queue) queue.Enqueue(action);
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0) return;
                action = queue.Dequeue();
            }
            action();
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions handed over from SDK callbacks on the main thread, in the next Update.
/// </summary>
public class MainThread : MonoBehaviour
{
    public static MainThread Instance;

    readonly List<Action> actions = new List<Action>();

    void Awake()
    {
        Instance = this;
    }

    public static void Call(Action action)
    {
        lock (Instance.actions)
        {
            Instance.actions.Add(action);
        }
    }

    void Update()
    {
        Action[] due;
        lock (actions)
        {
            due = actions.ToArray();
            actions.Clear();
        }
        foreach (Action action in due)
        {
            action();
        }
    }
}

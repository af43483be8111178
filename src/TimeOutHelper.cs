/*
 * Records one Unity coroutine per string key, so callers can test, fetch, replace or drop a
 * running time-out by its key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running time-out coroutines, by key.
/// </summary>
public class TimeOutHelper
{
    readonly Dictionary<string, Coroutine> running = new Dictionary<string, Coroutine>();

    public bool IsWorking(string key)
    {
        return running.ContainsKey(key);
    }

    public void Start(string key, Coroutine coroutine)
    {
        // Replaces any coroutine already stored under key without stopping it.
        running[key] = coroutine;
    }

    public bool TryGetValue(string key, out Coroutine coroutine)
    {
        return running.TryGetValue(key, out coroutine);
    }

    public void Remove(string key)
    {
        running.Remove(key);
    }
}

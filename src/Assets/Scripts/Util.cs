/*
 * Runs an action on every item of an array, in order.
 */
using System;

public static class Util
{
    public static void ForEach<T>(T[] items, Action<T> action)
    {
        foreach (T item in items)
        {
            action(item);
        }
    }
}

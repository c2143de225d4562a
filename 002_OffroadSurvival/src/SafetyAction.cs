/*
 * Extension methods that call an Action of zero, one or two arguments only when it is non-null, so
 * a null delegate is simply skipped.
 */
using System;
using UnityEngine;

public static class SafetyAction {

    public static void SafeInvoke(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg1)
    {
        if (action != null)
        {
            action(arg1);
        }
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }


}

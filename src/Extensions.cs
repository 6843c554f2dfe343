/*
 * Stops a coroutine on the given behaviour only when its handle is non-null.
 */
using UnityEngine;

public static class Extensions
{
    public static void StopCoroutineIfRunning(this Coroutine cr, MonoBehaviour caller)
    {
        if (cr != null)
        {
            caller.StopCoroutine(cr);
        }
    }
}

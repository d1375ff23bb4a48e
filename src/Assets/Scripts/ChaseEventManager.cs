/*
 * Broadcasts chase state to subscribers; raising it with none subscribed does nothing.
 */
using System;
public static class ChaseEventManager{
    public static event Action<bool> isChasing;
    
    public static void setChaseState(bool isChase)
    {
        isChasing?.Invoke(isChase);
    }
}

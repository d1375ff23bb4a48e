/*
 * Passes an integer time mode to every handler subscribed to OnTimeChange.
 */
using UnityEngine;

public static class TimeEventManager {
   public static event System.Action<int> OnTimeChange;
    
    public static void ChangeTime(int timeMode) {
        OnTimeChange?.Invoke(timeMode);
    }

}

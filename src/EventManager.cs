using System.Collections.Generic;
using System;

/// <summary>
/// Central message hub. Listeners are stored untyped per EVENT, so the delegate type used to
/// register must exactly match the one used to trigger and remove for that event.
/// </summary>
public class EventManager : Singleton<EventManager>
{
    /// <summary>
    /// Each list may hold any delegate type; nothing stops two different signatures sharing one
    /// EVENT, which would make a trigger's cast throw.
    /// </summary>
    public Dictionary<EVENT, List<object>> GeneralEventDictionary;

    private void Awake()
    {
        if (GeneralEventDictionary == null)
        {
            GeneralEventDictionary = new Dictionary<EVENT, List<object>>();
        }
    }

    #region AddListeners
    public static void AddListener(EVENT eventType, Action listener)
    {
        // Creates the list on first registration so triggers and removals find a key afterwards.
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        // Duplicates are allowed; adding the same handler twice makes it run twice per trigger.
        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<T>(EVENT eventType, Action<T> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<T1, T2>(EVENT eventType, Action<T1, T2> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<T1, T2, T3>(EVENT eventType, Action<T1, T2, T3> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<TResult>(EVENT eventType, Func<TResult> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<T, TResult>(EVENT eventType, Func<T, TResult> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }

    public static void AddListener<T1, T2, TResult>(EVENT eventType, Func<T1, T2, TResult> listener)
    {
        if (!Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary.Add(eventType, new List<object>());
        }

        Instance.GeneralEventDictionary[eventType].Add(listener);
    }
    #endregion

    #region RemoveListeners
    /// <summary>
    /// Empties the list but keeps the key, so later AddListener calls reuse it.
    /// </summary>
    public static void RemoveListeners(EVENT eventType)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the event still exists
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            Instance.GeneralEventDictionary[eventType].Clear();
        }
    }

    public static void RemoveListener(EVENT eventType, Action listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            // Delegate equality matches on target and method, so a freshly created delegate for
            // the same instance method removes the stored one.
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }
    public static void RemoveListener<T>(EVENT eventType, Action<T> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }
    public static void RemoveListener<T1, T2>(EVENT eventType, Action<T1, T2> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }
    public static void RemoveListener<T1, T2, T3>(EVENT eventType, Action<T1, T2, T3> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }

    public static void RemoveListener<TResult>(EVENT eventType, Func<TResult> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }

    public static void RemoveListener<T, TResult>(EVENT eventType, Func<T, TResult> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }

    public static void RemoveListener<T1, T2, TResult>(EVENT eventType, Func<T1, T2, TResult> listener)
    {
        // If the event manager no longer exists, return
        if (Instance == null) { return; }
        // If the listener is registered
        if (Instance.GeneralEventDictionary[eventType].Contains(listener))
        {
            Instance.GeneralEventDictionary[eventType].Remove(listener);
        }
    }
    #endregion

    #region Triggers
    /// <summary>
    /// Every stored listener is cast to the trigger's delegate type; a listener registered with
    /// another signature makes this foreach throw InvalidCastException.
    /// </summary>
    public static void TriggerEvent(EVENT eventType)
    {
        // Look for our event
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            // Loop through our listeners and invoke them
            foreach (Action listener in Instance.GeneralEventDictionary[eventType])
            {
                listener();
            }
        }
    }

    public static void TriggerEvent<T>(EVENT eventType, T parameter)
    {
        // Look for our event
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            // Loop through our listeners and invoke them
            foreach (Action<T> listener in Instance.GeneralEventDictionary[eventType])
            {
                listener(parameter);
            }
        }
    }
    /// <summary>
    /// The result argument is never used and each listener's return value is discarded.
    /// </summary>
    public static void TriggerEventFunction<TResult>(EVENT eventType, TResult result)
    {
        // Look for our event
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            // Loop through our listeners and invoke them
            foreach (Func<TResult> listener in Instance.GeneralEventDictionary[eventType])
            {
                listener();
            }
        }
    }
    public static void TriggerEvent<T1, T2>(EVENT eventType, T1 parameter1, T2 parameter2)
    {
        // Look for our event
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            // Loop through our listeners and invoke them
            foreach (Action<T1, T2> listener in Instance.GeneralEventDictionary[eventType])
            {
                listener(parameter1, parameter2);
            }
        }
    }
    public static void TriggerEvent<T1, T2, T3>(EVENT eventType, T1 parameter1, T2 parameter2, T3 parameter3)
    {
        // Look for our event
        if (Instance.GeneralEventDictionary.ContainsKey(eventType))
        {
            // Loop through our listeners and invoke them
            foreach (Action<T1, T2, T3> listener in Instance.GeneralEventDictionary[eventType])
            {
                listener(parameter1, parameter2, parameter3);
            }
        }
    }
    #endregion
}

/*
 * Lets code subscribe to, unsubscribe from and fire events by string name, through static methods
 * backed by a dictionary on the singleton instance. Each name maps to one event object, created by
 * the first AddListener for it. That first call fixes the event's type: no argument, one typed
 * argument or two. Every public method checks the stored type through EventOfRightTypeExist before
 * casting. A type mismatch throws, while an unknown name makes RemoveListener and TriggerEvent do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

public class EventManager: Singleton<EventManager>
{
  // internals
  private const string Error_Event_Has_Different_Type = "Event '{0}' has different type: {1}";
  /// <summary>
  /// Values are UnityEvent, UnitySingleParamEvent&lt;T&gt; or UnityDoubleParamEvent&lt;T0, T1&gt;,
  /// stored as object so one map holds every arity.
  /// </summary>
  private readonly Dictionary<string, object> _events = new Dictionary<string, object>();
  
  #region Constructors
  protected EventManager()
  {
    // Intentionally left blank
  }

  #endregion
  
  #region Single variable action with no return type
  public static void AddListener<T>(string eventName, UnityAction<T> action)
  {
    // For example, AddListener<int>("score", f) followed by AddListener<float>("score", g) throws,
    // because "score" already holds UnitySingleParamEvent<int>.
    if (EventOfRightTypeExist(eventName, typeof(UnitySingleParamEvent<T>)))
      ((UnitySingleParamEvent<T>) GetEvent(eventName)).AddListener(action);
    else
    {
      var newEvent = new UnitySingleParamEvent<T>();
      newEvent.AddListener(action);
      AddEvent(eventName, newEvent);
    }
  }

  public static void RemoveListener<T>(string eventName, UnityAction<T> action)
  {
    // Removing the last listener leaves the event in the map, so the name stays bound to its
    // original type.
    if (!EventOfRightTypeExist(eventName, typeof(UnitySingleParamEvent<T>)))
      return;

    ((UnitySingleParamEvent<T>) GetEvent(eventName)).RemoveListener(action);
  }

  public static void TriggerEvent<T>(string eventName, T eventData)
  {
    // Triggering a name that has never had a listener is a silent no-op, so listeners must be
    // added before the event fires.
    if (EventOfRightTypeExist(eventName, typeof(UnitySingleParamEvent<T>))) 
      ((UnitySingleParamEvent<T>) GetEvent(eventName)).Invoke(eventData);
  }
  #endregion

  #region Two variable actions with no return type
  public static void AddListener<T0, T1>(string eventName, UnityAction<T0, T1> action)
  {
    if (EventOfRightTypeExist(eventName, typeof(UnityDoubleParamEvent<T0, T1>)))
      ((UnityDoubleParamEvent<T0, T1>) GetEvent(eventName)).AddListener(action);
    else
    {
      var newEvent = new UnityDoubleParamEvent<T0, T1>();
      newEvent.AddListener(action);
      AddEvent(eventName, newEvent);
    }
  }

  public static void RemoveListener<T0, T1>(string eventName, UnityAction<T0, T1> action)
  {
    if (!EventOfRightTypeExist(eventName, typeof(UnityDoubleParamEvent<T0, T1>)))
      return;

    ((UnityDoubleParamEvent<T0, T1>) GetEvent(eventName)).RemoveListener(action);
  }

  public static void TriggerEvent<T0, T1>(string eventName, T0 arg0, T1 arg1)
  {
    if (EventOfRightTypeExist(eventName, typeof(UnityDoubleParamEvent<T0, T1>)))
      ((UnityDoubleParamEvent<T0, T1>) GetEvent(eventName)).Invoke(arg0, arg1);
  }
  #endregion
  
  #region No variable action with no return type
  public static void AddListener(string eventName, UnityAction action)
  {
    if (EventOfRightTypeExist(eventName, typeof(UnityEvent)))
      ((UnityEvent) GetEvent(eventName)).AddListener(action);
    else
    {
      var newEvent = new UnityEvent();
      newEvent.AddListener(action);
      AddEvent(eventName, newEvent);
    }
  }

  public static void RemoveListener(string eventName, UnityAction action)
  {
    if (!EventOfRightTypeExist(eventName, typeof(UnityEvent)))
      return;

    ((UnityEvent) GetEvent(eventName)).RemoveListener(action);
  }

  public static void TriggerEvent(string eventName)
  {
    if (EventOfRightTypeExist(eventName, typeof(UnityEvent)))
      ((UnityEvent) GetEvent(eventName)).Invoke();
  }

  #endregion
  
  #region Auxiliary functions
  
  // Helper function to check if given event exists and is of given type.
  private static bool EventOfRightTypeExist(string eventName, Type eventType)
  {
    var foundEvent = GetEvent(eventName);
    if (foundEvent == null) return false;

    Type foundEventType = foundEvent.GetType();
    // The types must be equal exactly, so a subclass of the expected event type would also throw.
    if (foundEventType != eventType)
    {
      // else throw exception
      throw new Exception(string.Format(Error_Event_Has_Different_Type, eventName, foundEventType));
    }

    return true;
  }

  // Event Manager is meant as a singleton instance. This puts single Event Manager as a held variable.
  // this is made to not break previous code depending on previous implementation style, while allowing to
  // keep and easily access current instance to all.
  private static void AddEvent(string name, object e)
  {
    // With no instance, the new event and its first listener are dropped without any error.
    if (Instance != null)
      Instance._events.Add(name, e);
  }

  private static object GetEvent(string name)
  {
    try
    {
      // A missing key comes back as null, which EventOfRightTypeExist reads as "no such event".
      return Instance != null ? Instance._events[name] : null;
    }
    catch (KeyNotFoundException)
    {
      return null;
    }
  }

  #endregion
}

/*
 * Non-abstract one-argument UnityEvent for typed event fields.
 */
using UnityEngine.Events;

public class UnitySingleParamEvent<T> : UnityEvent<T>
{
    public UnitySingleParamEvent() { }
}

/*
 * Non-abstract two-argument UnityEvent for typed event fields.
 */
using UnityEngine.Events;

public class UnityDoubleParamEvent<T0, T1> : UnityEvent<T0, T1>
{
    public UnityDoubleParamEvent() { }
}

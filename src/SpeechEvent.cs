/*
 * Serializable speech event pairing an Id with a UnityEvent and hidden numeric parameter fields.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class SpeechEvent : ICloneable
{
    public string Id;
    public UnityEvent Event;

    [HideInInspector]
    public float Wait;
    [HideInInspector]
    public int SymbolNumber;
    [HideInInspector]
    public float Delay;
    [HideInInspector]
    public Vector3 Vector;
    [HideInInspector]
    public float Float;

    /// <summary>
    /// Field-by-field copy. Event refers to a class, so the clone shares the same UnityEvent and
    /// its listeners, while Vector, a struct, is copied.
    /// </summary>
    public object Clone()
    {
        return new SpeechEvent() 
        {
            Id = Id,
            Wait = Wait,
            Event = Event,
            SymbolNumber = SymbolNumber,
            Delay = Delay,
            Vector = Vector,
            Float = Float
        };
    }
}

/*
 * Serializable wrap modes: Loop is zero, Clamp one and PingPong two.
 */
using System;

[Serializable]
public enum MegaCacheRepeatMode
{
    Loop,
    Clamp,
    PingPong
}

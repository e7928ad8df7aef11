/*
 * Holds a Unity event type together with an array of effects.
 */
using UnityEngine;

public class EventEffect
{
    UnityEngine.EventType eventType;
    IEffect[] effects;
}

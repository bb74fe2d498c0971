/*
 * Level with no overrides; it behaves exactly as the base Level.
 */
using Fentalia;


using UnityEngine;
using UnityEngine.Events;

public class Level12 : Level
{
}

/*
 * Carries one Level reference, set once in the constructor, to handlers of a level-change event.
 */
using JetBrains.Annotations;
using UnityEngine;

public class CurrentLevelChangedEventArgs : System.EventArgs
{
    public readonly Level CurrentLevel;


    public CurrentLevelChangedEventArgs(Level currentLevel)
    {
        CurrentLevel = currentLevel;
    }
}

/*
 * Level whose completion raises the UI manager's Level10 event and otherwise behaves as the base
 * Level.
 */
using Fentalia;

using UnityEngine;
using UnityEngine.Events;

public class Level10 : Level
{
    protected override UnityEvent LevelCompletedEvent
    {
        get { return GameScene.Instance.UIManager.Level10; }
    }
}

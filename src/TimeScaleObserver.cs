/*
 * Keeps its public TimeScale field and TimeController.TimeScale in sync, both ways, every frame.
 */
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class TimeScaleObserver : MonoBehaviour
{
    public float TimeScale;

    float _currentTimeScale;

    [UsedImplicitly]
    void OnEnable()
    {
        TimeScale = _currentTimeScale = SceneSingleton<GameScene>.Instance.TimeController.TimeScale;
    }

    [UsedImplicitly]
    private void Update()
    {
        // A controller change wins over a field change made in the same frame. If the controller
        // drops a pushed value, the next frame sees the mismatch and copies the controller's value
        // back into the field.
        if (_currentTimeScale != SceneSingleton<GameScene>.Instance.TimeController.TimeScale)
        {
            _currentTimeScale = SceneSingleton<GameScene>.Instance.TimeController.TimeScale;
            TimeScale = _currentTimeScale;
        }
        else
        {
            if (TimeScale != _currentTimeScale)
            {
                _currentTimeScale = TimeScale;
                SceneSingleton<GameScene>.Instance.TimeController.TimeScale = _currentTimeScale;
            }
        }
    }
}

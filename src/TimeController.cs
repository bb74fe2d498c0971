/*
 * Owns the time scale. The effective Time.timeScale is this class's own value times the cheater's
 * factor, and each change reapplies that product to the physics step and sound pitch. RunSloMo
 * eases the scale down, holds it, then eases it back to 1; iTween calls SloMoUpdate and
 * SloMoComplete by name.
 */
using System;
using Fentalia;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    [SerializeField] private TimeScaleCheater _cheater;

    public float TimeScale
    {
        get { return _timeScale; }
        set
        {
            // Equal values are skipped. While DiscardNewValues is set every write is dropped,
            // slow-motion updates included.
            if (value == _timeScale || DiscardNewValues)
                return;

            _timeScale = value;
            UpdateTimeScale();
        }
    }
    private float _timeScale;

    private float _startFixedDeltaTime;

    [NonSerialized]
    public bool DiscardNewValues;

    private void Awake()
    {
        _startFixedDeltaTime = Time.fixedDeltaTime;
        _timeScale = Time.timeScale;
    }

    #region Callbacks

    private void OnEnable()
    {
        // Changes to the cheater's factor are applied only while this component is enabled.
        _cheater.TimeScaleChanged += CheaterOnTimeScaleChanged;
    }

    private void OnDisable()
    {
        _cheater.TimeScaleChanged -= CheaterOnTimeScaleChanged;
    }

    private void CheaterOnTimeScaleChanged(object sender, EventArgs eventArgs)
    {
        UpdateTimeScale();
    }

    #endregion

    #region SlowMotion

    private const float SloMoTransitionTime = 0.4f;

    private float _sloMoDuration;

    /// <summary>
    /// The first tween always starts from 1, not from the current scale. Renaming SloMoUpdate or
    /// SloMoComplete breaks the string handlers in the hash.
    /// </summary>
    public void RunSloMo(float timeScale, float duration)
    {
        _sloMoDuration = duration;

        var hash = iTween.Hash(
            "from", 1f,
            "to", timeScale,
            "time", SloMoTransitionTime,
            "easetype", iTween.EaseType.easeOutExpo,
            "onupdate", "SloMoUpdate",
            "oncomplete", "SloMoComplete"
        );
        iTween.ValueTo(gameObject, hash);
    }

    private void SloMoUpdate(float value)
    {
        TimeScale = value;
    }

    private void SloMoComplete()
    {
        float timeScale = Time.timeScale;

        // The delay is scaled by the slowed time scale. iTween counts it in scaled time, so this
        // makes the slow part last about duration in real seconds. The tween starts from the own
        // scale, since SloMoUpdate's setter applies the cheater factor again.
        var hash = iTween.Hash(
            "from", _timeScale,
            "to", 1f,
            "delay", _sloMoDuration * timeScale,
            "time", SloMoTransitionTime,
            "easetype", iTween.EaseType.easeOutExpo,
            "onupdate", "SloMoUpdate"
        );
        iTween.ValueTo(gameObject, hash);
    }

    #endregion

    private void UpdateTimeScale()
    {
        float timeScale = _timeScale*_cheater.TimeScale;
        Time.timeScale = timeScale;
        // Scaling the fixed step keeps the number of physics steps per scaled second constant: a
        // starting step of 0.02 with a product of 0.5 becomes 0.01.
        Time.fixedDeltaTime = _startFixedDeltaTime*timeScale;
        SceneSingleton<GameScene>.Instance.SoundManager.SetPitch(timeScale);
    }
}

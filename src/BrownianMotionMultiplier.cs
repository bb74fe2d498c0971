/*
 * Temporarily boosts the rotation frequency and amplitude of the BrownianMotion on the same
 * object, then eases them back down. Each Multiply call takes a snapshot of the base values and
 * runs a named 0→1 value tween over _easeInTime. When that finishes, a 1→0 tween under the same
 * name runs over _easeOutTime. iTween reports every tween step by message to UpdateBrownianMotion.
 */
using System.Linq;
using Klak.Motion;
using UnityEngine;

public class BrownianMotionMultiplier : MonoBehaviour
{
    [SerializeField] private float _easeInTime = 0.2f;
    [SerializeField] private float _easeOutTime = 0.8f;
    [SerializeField] private iTween.EaseType _easeIn;
    [SerializeField] private iTween.EaseType _easeOut = iTween.EaseType.easeOutQuad;
    [SerializeField] private float _frequencyMultiplier = 5;
    [SerializeField] private float _amplitudeMultiplier = 3;

    private const string TweenName = "MultiplyTween";
    
    private bool _isInit;
    private BrownianMotion _brownianMotion;
    private float _frequency;
    private float _amplitude;

    private void Awake()
    {
        if (!_isInit)
            Init();
    }

    private void Init()
    {
        _brownianMotion = GetComponent<BrownianMotion>();
    }
    
    public void Multiply()
    {
        if (!_isInit)
            Init();
        
        var tweens = GetComponents<iTween>();

        // With no tween of this name running, the current values are the real base, so they are
        // captured. If one is running, it is stopped and the earlier snapshot is kept, so a
        // boosted value never becomes the base.
        if (tweens.Length == 0 || tweens.All(t => t._name != TweenName))
        {
            SetFreqAndAmp();
        }
        else if (tweens.Any(t => t._name == TweenName))
        {
            iTween.StopByName(gameObject, TweenName);
        }
        else
        {
            SetFreqAndAmp();
        }

        var hash = iTween.Hash("name", TweenName, "from", 0f, "to", 1f, "time", _easeInTime, "easetype", _easeIn, "onupdate", "UpdateBrownianMotion", "oncomplete", "UpdateBrownianMotionCompleted");
        iTween.ValueTo(gameObject, hash);
    }

    private void SetFreqAndAmp()
    {
        _frequency = _brownianMotion.rotationFrequency;
        _amplitude = _brownianMotion.rotationAmplitude;
    }

    private void UpdateBrownianMotion(float value)
    {
        // The multiplier adds to the base instead of scaling it. For example, base frequency 2
        // with multiplier 5 peaks at 2 + 1 * 4 = 6, and a value of 0 restores 2.
        _brownianMotion.rotationFrequency = _frequency + value * (_frequencyMultiplier - 1);
        _brownianMotion.rotationAmplitude = _amplitude + value * (_amplitudeMultiplier - 1);
    }
    
    private void UpdateBrownianMotionCompleted()
    {
        // Reuses the same name, so a later Multiply can find and stop this ease-out too.
        var hash = iTween.Hash("name", TweenName, "from", 1f, "to", 0f, "time", _easeOutTime, "easetype", _easeOut, "onupdate", "UpdateBrownianMotion");
        iTween.ValueTo(gameObject, hash);
    }
}

/*
 * Plays named emotions on a character through sound, a random animation or trigger, and particles.
 * It then raises start events and, after the emotion's duration, finish events. Awake caches
 * services and builds an Id lookup from Emotions. PlayEmotion, also reached through the write-only
 * PlayEmotionProperty, reads only that lookup, so changes made to Emotions at runtime apply after
 * ReloadEmotions. Spawned particles are tinted with the normal or angry colour numbers depending
 * on the subtitles' mood, and are destroyed once the longest effect has ended.
 */
using System.Collections.Generic;
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

public class EmotionController : MonoBehaviour
{
    [SerializeField]
    private Transform _particlesParent;
    [SerializeField]
    private UnityEvent _started;
    [SerializeField]
    private UnityEvent _finished;

    /// <summary>
    /// Colour numbers given to ColorWatcher components in spawned particles; the angry pair is used
    /// while the subtitles report IsAngry.
    /// </summary>
    [SerializeField]
    private int _normalColorNumber;
    [SerializeField]
    private int _normalColorNumber2;
    [SerializeField]
    private int _angryColorNumber;
    [SerializeField]
    private int _angryColorNumber2;
    
    [SerializeField]
    public Emotion[] Emotions;


    [SerializeField, HideInInspector]
    private EmotionGroup[] _emotionGroups;

    private SoundManager _soundManager;
    private Subtitles _subtitles;
    private Animator _animator;

    /// <summary>
    /// Built by ReloadEmotions from Awake; PlayEmotion requires it to exist.
    /// </summary>
    private Dictionary<string, Emotion> _emotionsDict;

    private void Awake()
    {
        _soundManager = GameScene.Instance.SoundManager;
        _subtitles = GameScene.Instance.UIManager.Subtitles;
        _animator = GetComponent<Animator>();

        ReloadEmotions();
    }

    private void OnValidate()
    {
    }

    public void ReloadEmotions()
    {
        // Rebuilt from scratch each call. Empty Ids are skipped. A duplicate Id makes
        // Dictionary.Add throw, leaving the entries added before it.
        _emotionsDict = new Dictionary<string, Emotion>();

        foreach (Emotion emotion in Emotions)
        {
            if (!string.IsNullOrEmpty(emotion.Id))
            {
                _emotionsDict.Add(emotion.Id, emotion);
            }
        }
    }

    /// <summary>
    /// Assigning an id plays that emotion; there is no getter.
    /// </summary>
    public string PlayEmotionProperty
    {
        set { PlayEmotion(value); }
    }

    public void PlayEmotion(string id)
    {
        Emotion emotion;
        // Unknown ids are ignored without effect; a null id throws from the Dictionary lookup.
        if (!_emotionsDict.TryGetValue(id, out emotion))
        {
            return;
        }

        if (!string.IsNullOrEmpty(emotion.SoundId))
        {
            RunSound(emotion);
        }

        // Animations and AnimatorTriggers must be non-null arrays. An empty array skips its step,
        // and both steps need an Animator on this object.
        if (_animator != null && emotion.Animations.Length > 0)
        {
            RunAnimation(emotion);
        }

        if (_animator != null && emotion.AnimatorTriggers.Length > 0)
        {
            RunAnimatorTrigger(emotion);
        }

        if (emotion.Particles != null)
        {
            RunParticles(emotion);
        }

        // Start events fire immediately, and finish events fire after Duration even when particles
        // last longer.
        StartEmotion(emotion);
        FinishEmotionWithDelay(emotion, emotion.Duration);
    }

    private void RunSound(Emotion emotion)
    {
        _soundManager.PlaySound(emotion.SoundId);
    }

    private void RunAnimation(Emotion emotion)
    {
        var animation = RandomTools.RandomElement(emotion.Animations);
        _animator.Play(animation);
    }

    private void RunAnimatorTrigger(Emotion emotion)
    {
        var trigger = RandomTools.RandomElement(emotion.AnimatorTriggers);
        _animator.SetTrigger(trigger);
    }

    private void RunParticles(Emotion emotion)
    {
        GameObject particlesGameObject = Instantiate(emotion.Particles, _particlesParent);

        ParticleSystem[] particleSystems = particlesGameObject.GetComponentsInChildren<ParticleSystem>(true);
        float destroyDelay = emotion.Duration;
        int count = particleSystems.Length;
        for (int i = 0; i < count; i++)
        {
            ParticleSystem ps = particleSystems[i];

            // Unity does not allow changing a system's main duration while it plays, so each
            // system is stopped, given the emotion's Duration, and played again.
            ps.Stop(false);

            ParticleSystem.MainModule mainModule = ps.main;
            mainModule.duration = emotion.Duration;

            // destroyDelay ends up as the largest of Duration and each system's duration: Duration
            // 2 with systems of 1.5 and 3.2 gives 3.2.
            float duration = ParticlesRunner.GetParticlesDuration(ps);
            if (duration > destroyDelay)
                destroyDelay = duration;

            ps.Play(false);
        }

        ColorWatcher[] colorWatchers = particlesGameObject.GetComponentsInChildren<ColorWatcher>(true);
        count = colorWatchers.Length;
        for (int i = 0; i < count; i++)
        {
            ColorWatcher cw = colorWatchers[i];
            cw.ColorNumber = _subtitles.IsAngry ? _angryColorNumber : _normalColorNumber;
            cw.ColorNumber2 = _subtitles.IsAngry ? _angryColorNumber2 : _normalColorNumber2;
        }


        // The whole spawned instance is removed after destroyDelay seconds.
        Destroy(particlesGameObject, destroyDelay);
    }

    private void StartEmotion(Emotion emotion)
    {
        emotion.Started.Invoke();
        _started.Invoke();
    }

    private void FinishEmotionWithDelay(Emotion emotion, float delay)
    {
        // The wait runs as a coroutine on this component. After delay seconds, the emotion's own
        // Finished listeners fire first, then the controller-wide ones.
        CoroutineTools.StartChainedCoroutine(this, CoroutineTools.Do(new WaitForSeconds(delay)), CoroutineTools.Do(() =>
        {
            emotion.Finished.Invoke();
            _finished.Invoke();
        }));
    }
}

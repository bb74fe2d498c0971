/*
 * Plays a list of dialogue phrases one at a time, fading each into the lower text line. Tags
 * written as <...> inside a phrase fire camera moves, field-of-view and noise changes, waits and
 * named events at the character where they stood. RunSubtitles pauses the desk and camera scroll
 * and starts RunNextPhrase. That method strips the tags via PrepareSpeech into
 * _currentSpeechEvents keyed by character position, runs any position-0 events, then starts the
 * fade (RunFadeIn) and a progress-bar tween. When the fade reaches a tagged character, TextFade's
 * callback pauses it while RunSpeechEvent runs the event, then resumes. Once a fade ends the
 * player may skip to the next phrase; after the last phrase the closing action runs.
 */
using Fentalia;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Klak.Wiring;


public class Subtitles : MonoBehaviour
{
    private const char SpeechEventOpenTag = '<';
    private const char SpeechEventCloseTag = '>';
    private const string SpeechEventRegexPattern = @"<.*?>";
    private const char Separator = ' ';

    private const string WaitSpeechEventId = "Wait";
    private const string RotateEventId = "Rotation";
    private const string PositionEventId = "Position";
    private const string FovEventId = "FOV";
    private const string NoiseEventId = "Noise";

    private const string NewDialogueTrigger = "NewDialogue";
    private const string ButtonReadyTrigger = "ButtonReady";

    [SerializeField]
    private string NeutralTalkSoundId = "cube text talk sfx";

    [SerializeField]
    private string NeutralSingSoundId = "cube sing talk sfx";

    [SerializeField]
    private string AngryTalkSoundId = "cube angry text talk sfx";

    [SerializeField]
    private string AngrySingSoundId = "cube angry sing talk sfx";

    [SerializeField]
    private float _fadeInAfter = 3.0f;

    [SerializeField]
    private Animator _uiAnimator;

    [SerializeField]
    private Text _subTop;

    [SerializeField]
    private Text _subBottom;


    [SerializeField]
    private Transform _cameraRotate;

    [SerializeField]
    private Transform _cameraPosition;

    [SerializeField]
    private StoppableFloatFilter _fovFloatFilter;

    [SerializeField]
    private FloatOut _cubeNoiseAmountFloatOut;

    [SerializeField]
    private FloatOut _cubeNoiseFrequencyFloatOut;

    [SerializeField]
    private FloatOut _eyeSpeedFloatOut;


    [SerializeField]
    private UnityEvent _cubeSpeechStart;

    [SerializeField]
    private UnityEvent _cubeSpeechStop;

    [SerializeField]
    private Image _progress;

    [SerializeField]
    private SpeechGenerator _talkSpeechGenerator;

    [SerializeField]
    private SpeechGenerator _singSpeechGenerator;

    [SerializeField]
    private UnityEvent _skipOff;

    [SerializeField]
    private UnityEvent _progressStarted;

    [SerializeField]
    private UnityEvent _progressCompleted;

    [SerializeField]
    private SpeechEvent[] _lookAt;

    [SerializeField]
    private SpeechEvent[] _positions;

    [SerializeField]
    private SpeechEvent[] _camera;

    [SerializeField]
    private SpeechEvent[] _deerLookAtAndPositions;

    [SerializeField]
    private SpeechEvent[] _cubeEmotions;

    [SerializeField]
    private SpeechEvent[] _cubeEyes;

    [SerializeField]
    private SpeechEvent[] _cubeNoise;

    [SerializeField]
    private SpeechEvent[] _bird;

    [SerializeField]
    private SpeechEvent[] _level1Events;

    [SerializeField]
    private SpeechEvent[] _level2Events;

    [SerializeField]
    private SpeechEvent[] _level3Events;

    [SerializeField]
    private SpeechEvent[] _level4Events;

    [SerializeField]
    private SpeechEvent[] _level5Events;

    [SerializeField]
    private SpeechEvent[] _level6Events;

    [SerializeField]
    private SpeechEvent[] _level7Events;

    [SerializeField]
    private SpeechEvent[] _level8Events;

    [SerializeField]
    private SpeechEvent[] _level9Events;

    [SerializeField]
    private SpeechEvent[] _level10Events;

    [SerializeField]
    private SpeechEvent[] _level11Events;

    [SerializeField]
    private SpeechEvent[] _specialEvents;

    private SpeechEvent[][] _allEvents;
    private string[] _phrases;
    /// <summary>
    /// Runs from 0 to _phrases.Length: values below Length are phrases, Length is the finishing
    /// step, and anything above means done.
    /// </summary>
    private int _phraseNumber;
    /// <summary>
    /// The current phrase with its tags removed; speech-event positions index into this string.
    /// </summary>
    private string _nextPhrase;

    private TextFade _textFade;
    private bool _isBackgroundShown;
    private bool _isHideAfterSubtitles;
    private bool _isSpeaking;

    private bool _canSkip;
    private bool _skipOn;

    private DeskController _deskController;
    private CameraScroll _cameraScroll;
    private UIManager _uiManager;

    private Action _afterSubtitlesAction;

    private Regex _speechEventRegex;
    private Regex _vectorRegex;
    private List<SpeechEvent> _currentSpeechEvents;

    void Awake()
    {
        _deskController = SceneSingleton<GameScene>.Instance.DeskController;
        _cameraScroll = SceneSingleton<GameScene>.Instance.CameraController.CameraScroll;
        _uiManager = SceneSingleton<GameScene>.Instance.UIManager;

        // Lookup order for tags: GetSpeechEvent and TryGetWaitEvent take the first array that
        // holds a matching Id.
        _allEvents = new[] { _lookAt, _positions, _camera, _deerLookAtAndPositions, _cubeEmotions, _cubeEyes, _cubeNoise, _bird,
            _level1Events, _level2Events, _level3Events, _level4Events, _level5Events, _level6Events, _level7Events,
            _level8Events, _level9Events, _level10Events, _level11Events, _specialEvents };
        _speechEventRegex = new Regex(SpeechEventRegexPattern);
        _currentSpeechEvents = new List<SpeechEvent>();
        _textFade = _subBottom.GetComponent<TextFade>();
        // Lets tags in mid-phrase interrupt the fade at their character.
        _textFade.SymbolStartedFading += TextFadeInOnSymbolStartedFading;
    }

    public bool IsSpeaking
    {
        set
        {
            _isSpeaking = value;
            UpdateIsSpeaking();
        }
        get
        {
            return _isSpeaking;
        }
    }

    public bool IsAngry {get;set;}

    /// <summary>
    /// Sound ids are chosen from IsAngry on every IsSpeaking assignment, so a change to IsAngry is
    /// heard only after the next one.
    /// </summary>
    private void UpdateIsSpeaking()
    {
        var talkSoundId = IsAngry ? AngryTalkSoundId : NeutralTalkSoundId;
        var singSoundId = IsAngry ? AngrySingSoundId : NeutralSingSoundId;

        _talkSpeechGenerator.SoundId = talkSoundId;
        _singSpeechGenerator.SoundId = singSoundId;

        if (_isSpeaking)
        {
            _cubeSpeechStart.Invoke();
            _talkSpeechGenerator.Play();
            _singSpeechGenerator.Play();
        }
        else
        {
            _cubeSpeechStop.Invoke();
            _talkSpeechGenerator.Stop();
            _singSpeechGenerator.Stop();
        }
    }


    public void ShowBackground(float hideAfter = -1)
    {
        // Repeated calls while the background is shown neither pause again nor schedule another
        // hide.
        if (_isBackgroundShown) { return; }

        _isBackgroundShown = true;

        // Only a positive hideAfter schedules HideBackground, by name, after that many seconds;
        // the default -1 leaves the background up until it is hidden explicitly.
        if (hideAfter > 0)
        {
            Invoke("HideBackground", hideAfter);
        }

        _deskController.Pause();
        _cameraScroll.Pause();
    }

    public void HideBackground()
    {
        if (!_isBackgroundShown) { return; }

        _isBackgroundShown = false;

        _deskController.Resume();
        _cameraScroll.Resume();
    }



    public void RunSubtitles(string[] phrases, bool isHideAfterSubtitles = false, Action afterSubtitlesAction = null)
    {
        _afterSubtitlesAction = afterSubtitlesAction;

        ShowBackground();

        _isHideAfterSubtitles = isHideAfterSubtitles;

        _phrases = phrases;
        _phraseNumber = 0;

        RunNextPhrase();

    }

    private void RunNextPhrase()
    {
        // Example with three phrases: calls at 0, 1 and 2 play them, the call at 3 finishes and
        // moves the counter to 4, and any later call returns here.
        if (_phraseNumber > _phrases.Length) { return; }

        // Skipping stays off until this phrase's fade completes in RunFadeIn.
        _canSkip = false;

        if (_phraseNumber < _phrases.Length)
        {
            PrepareSpeech();

            // Events at position 0 run before any text appears, and the fade-in is scheduled when
            // they finish; with none, the fade starts after _fadeInAfter seconds.
            var speechEvent = _currentSpeechEvents.FirstOrDefault(se => se.SymbolNumber == 0);
            if (speechEvent == null)
            {
                Invoke("RunFadeIn", _fadeInAfter);
            }
            else
            {
                RunSpeechEvent(speechEvent);
            }

            RunProgressUpdate();
        }
        else
        {
            if (_isHideAfterSubtitles)
            {
                HideBackground();
            }

            if (_afterSubtitlesAction != null) { _afterSubtitlesAction(); }

            // Finishing moves the last phrase to the top line and clears the bottom one.
            _subTop.text = _subBottom.text;
            _subBottom.text = string.Empty;

            SkipOff();
        }

        _phraseNumber++;

        _uiAnimator.Play("SubtitlesSwiping");
    }


    public void SkipPressed()
    {
        if (!_canSkip) { return; }

        if (_phraseNumber > _phrases.Length) { return; }

        RunNextPhrase();
    }

        private void TextFadeInOnSymbolStartedFading(string text, int symbolNumber)
    {
        // Position-0 events were already run by RunNextPhrase before the fade began.
        if (symbolNumber == 0) { return; }

        var speechEvent = _currentSpeechEvents.FirstOrDefault(se => se.SymbolNumber == symbolNumber);
        if (speechEvent == null) { return; }

        // The fade stays paused until RunSpeechEvent's continuation calls Continue.
        _textFade.Pause();
        RunSpeechEvent(speechEvent);
    }

    private void PrepareSpeech()
    {
        _currentSpeechEvents.Clear();

        _nextPhrase = _phrases[_phraseNumber];

        // Each pass removes the first tag. For example, in "Hi <2> there" the '<' is at 3 and the
        // '>' at 5, so "<2>" is cut out, leaving "Hi  there". The event is recorded at position 3
        // of the stripped text, the character that followed the tag.
        while (_speechEventRegex.IsMatch(_nextPhrase))
        {
            var openTagPosition = _nextPhrase.IndexOf(SpeechEventOpenTag);
            var closeTagPosition = _nextPhrase.IndexOf(SpeechEventCloseTag, openTagPosition);

            var eventId = _nextPhrase.Substring(openTagPosition, closeTagPosition - openTagPosition + 1);
            _nextPhrase = _nextPhrase.Remove(openTagPosition, eventId.Length);

            // Keeps the text between the brackets; an empty tag such as <> is dropped after its
            // removal.
            eventId = eventId.SafeSubstring(1, eventId.Length - 2);
            if (string.IsNullOrEmpty(eventId)) { continue; }

            var speechEvent = GetSpeechEvent(eventId);
            if (speechEvent == null) { continue; }

            // The position is written onto the template from _allEvents, then a clone of it is
            // queued for this phrase.
            speechEvent.SymbolNumber = openTagPosition;

            var clonedSpeechEvent = speechEvent.Clone() as SpeechEvent;
            _currentSpeechEvents.Add(clonedSpeechEvent);
        }

        // The first phrase starts with an empty top line; later phrases move the previous one up.
        _subTop.text = _phraseNumber == 0 ? string.Empty : _subBottom.text;
        _subBottom.text = string.Empty;
    }

    private SpeechEvent GetSpeechEvent(string speechEventId)
    {
        var speechEvent = TryGetWaitEvent(speechEventId);
        if (speechEvent != null) { return speechEvent; }

        // A numeric tag is a wait. Otherwise the tag is space-separated: Rotation, Position and
        // Noise need an id plus x, y and z, FOV needs an id plus one value, and anything else
        // needs just an id. One extra token is a delay, so "Rotation 0 90 0 1.5" sets Vector (0,
        // 90, 0) and Delay 1.5.
        var neededNumberOfParameters = speechEventId.StartsWith(RotateEventId) ||
                                       speechEventId.StartsWith(PositionEventId) ||
                                       speechEventId.StartsWith(NoiseEventId)
                                          ? 4
                                          : speechEventId.StartsWith(FovEventId)
                                             ? 2
                                             : 1;

        var splittedId = speechEventId.Split(Separator);
        // Too few tokens return null here, so the tag is dropped.
        if (splittedId.Length < neededNumberOfParameters) { return speechEvent; }

        foreach (var speechEvents in _allEvents)
        {
            speechEvent = speechEvents.FirstOrDefault(se => se.Id == splittedId[0]);
            if (speechEvent == null) { continue; }

            // Reset on the template so a delay from an earlier tag doesn't stick when this tag has
            // none.
            speechEvent.Delay = 0;

            if (neededNumberOfParameters == 4)
            {
                float valueX;
                // An unparsable number leaves 0, since float.TryParse outputs 0 on failure.
                TryParseFloat(splittedId[1], out valueX);
                float valueY;
                TryParseFloat(splittedId[2], out valueY);
                float valueZ;
                TryParseFloat(splittedId[3], out valueZ);
                speechEvent.Vector = new Vector3(valueX, valueY, valueZ);
            }
            else if (neededNumberOfParameters == 2)
            {
                float valueFloat;
                TryParseFloat(splittedId[1], out valueFloat);
                speechEvent.Float = valueFloat;
            }

            if (splittedId.Length == neededNumberOfParameters + 1)
            {
                float delay;
                TryParseFloat(splittedId[neededNumberOfParameters], out delay);
                speechEvent.Delay = delay;
            }

            break;
        }

        return speechEvent;
    }

    private SpeechEvent TryGetWaitEvent(string speechEventId)
    {
        float timeValue;
        // A tag that parses wholly as a number, such as <1.5>, becomes the first Wait event found,
        // with that wait in seconds.
        if (TryParseFloat(speechEventId, out timeValue))
        {
            foreach (var speechEvents in _allEvents)
            {
                var speechEvent = speechEvents.FirstOrDefault(se => se.Id == WaitSpeechEventId);
                if (speechEvent != null)
                {
                    speechEvent.Wait = timeValue;
                    return speechEvent;
                }
            }
        }

        return null;
    }

    private bool TryParseFloat(string aString, out float aFloat)
    {
        // Invariant culture keeps '.' as the decimal point whatever the device locale.
        return float.TryParse(aString, NumberStyles.Any, CultureInfo.InvariantCulture, out aFloat);
    }

    private void RunSpeechEvent(SpeechEvent speechEvent)
    {
        InvokeSpeechEvent(speechEvent);

        // A pause silences the speech sound for its duration.
        if (speechEvent.Wait != 0) { IsSpeaking = false; }

        // Runs after Wait seconds. Another event at the same position runs next; at position 0 the
        // fade is scheduled instead; otherwise the sound resumes (except at the last character)
        // and the fade continues. Delay, applied in InvokeSpeechEvent, postpones only the effect,
        // not this continuation.
        Action action = () =>
        {
            var symbolNumber = speechEvent.SymbolNumber;

            _currentSpeechEvents.Remove(speechEvent);
            var nextSpeechEvent = _currentSpeechEvents.FirstOrDefault(se => se.SymbolNumber == symbolNumber);

            if (nextSpeechEvent == null)
            {
                if (symbolNumber == 0)
                {
                    Invoke("RunFadeIn", _fadeInAfter);
                }
                else
                {
                    if (symbolNumber != _nextPhrase.Length - 1)
                    {
                        IsSpeaking = true;
                    }
                    _textFade.Continue();
                }
            }
            else
            {
                RunSpeechEvent(nextSpeechEvent);
            }
        };

        CoroutineTools.StartChainedCoroutine(this, new[]
        {
            CoroutineTools.Do(new WaitForSeconds(speechEvent.Wait)),
            CoroutineTools.Do(action)
        });
    }

    private void InvokeSpeechEvent(SpeechEvent speechEvent)
    {
        CoroutineTools.StartChainedCoroutine(this, new[]
        {
            CoroutineTools.Do(new WaitForSeconds(speechEvent.Delay)),
            CoroutineTools.Do(() =>
            {
                // Built-in ids are matched exactly and use parameters parsed by GetSpeechEvent;
                // any other id fires its configured UnityEvent.
                if (speechEvent.Id == RotateEventId)
                {
                    _cameraRotate.localEulerAngles = speechEvent.Vector;
                }
                else if (speechEvent.Id == PositionEventId)
                {
                    _cameraPosition.localPosition = speechEvent.Vector;
                }
                else if (speechEvent.Id == FovEventId)
                {
                    _fovFloatFilter.input = speechEvent.Float;
                }
                else if (speechEvent.Id == NoiseEventId)
                {
                    // Noise maps x, y and z to noise amount, noise frequency and eye speed.
                    _cubeNoiseAmountFloatOut.input = speechEvent.Vector.x;
                    _cubeNoiseFrequencyFloatOut.input = speechEvent.Vector.y;
                    _eyeSpeedFloatOut.input = speechEvent.Vector.z;
                }
                else
                {
                    speechEvent.Event.Invoke();
                }
            })
        });
    }

    /// <summary>
    /// Called by name through Invoke.
    /// </summary>
    [UsedImplicitly]
    private void RunFadeIn()
    {
        IsSpeaking = true;

        // A tag at the very end sits at position Length, which no character reaches, so it fires
        // when the fade completes.
        var lastSymbolEvent = _currentSpeechEvents.FirstOrDefault(se => se.SymbolNumber == _nextPhrase.Length);

        _textFade.Fade(_nextPhrase, false, () =>
        {
            IsSpeaking = false;

            _canSkip = true;
            // With skip held on, the next phrase starts at once. lastSymbolEvent was captured
            // earlier, so it still fires even though PrepareSpeech has cleared the list.
            if (_skipOn) { SkipPressed(); }

            if (lastSymbolEvent != null) { InvokeSpeechEvent(lastSymbolEvent); }

        });

    }

    private void RunProgressUpdate()
    {
        _progressStarted.Invoke();

        // Duration covers the characters plus every queued wait; for example, 40 characters at
        // 0.05 s plus one 1 s wait gives 3 s.
        float time = _nextPhrase.Length * _textFade.SecPerSymbol;

        foreach (var ev in _currentSpeechEvents)
        {
            time += ev.Wait;
        }


        // iTween calls OnProgressUpdate and OnProgressComplete by name on this GameObject.
        var hash = iTween.Hash("from", 0f,
                               "to", 1f,
                               "time", time,
                               "easetype", iTween.EaseType.linear,
                               "onupdate", "OnProgressUpdate",
                               "oncomplete", "OnProgressComplete");
        iTween.ValueTo(gameObject, hash);
    }

    private void OnProgressUpdate(float value)
    {
        _progress.fillAmount = value;
    }

    private void OnProgressComplete()
    {
        _progressCompleted.Invoke();
    }

    public void SkipOn()
    {
        // A held skip is latched: it applies now if skipping is allowed, otherwise when the
        // current fade completes.
        if (_skipOn) { return; }

        _skipOn = true;

        if (_canSkip) { SkipPressed(); }
    }

    /// <summary>
    /// Also called when the phrase list finishes, which clears the latch.
    /// </summary>
    public void SkipOff()
    {
        if (!_skipOn) { return; }

        _skipOn = false;

        _skipOff.Invoke();
    }
}

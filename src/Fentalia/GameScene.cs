/*
 * Scene-wide singleton that holds references to the game's controllers and runs startup. Awake
 * creates Temp, fires _videoWillStart, brings stored progress into range, applies language and
 * frame rate, and begins the intro video with time frozen and post-processing off. The video runs
 * as a chain: Prepare, then VideoPrepared, then PlayVideo, then loopPointReached, then VideoPlayed
 * and AfterVideoPlayed, which unfreezes time, fires _videoPlayed and destroys the player and audio
 * source. Separately, the Start coroutine restores resolution and frame rate from PlayerPrefs and
 * turns post-processing back on.
 */
using System;
using System.Collections;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.Video;
using Object = UnityEngine.Object;

public class GameScene : SceneSingleton<GameScene>
{
    public SettingsController SettingsController;
    public GameplaySettings GameplaySettings;
    public GameProgress GameProgress;
    public SoundManager SoundManager;
    public Transform[] DigitPrefabs;
    public TimeController TimeController;
    public Fentalia.TimeScaleCheater TimeScaleCheater;
    public ThemeController ThemeController;
    public UIManager UIManager;
    public ScreenshotTaker ScreenshotTaker;
    public AppRater AppRater;
    public AchievementManager AchievementManager;
    public UIScreenWatcher UIScreenWatcher;
    public LevelController LevelController;
    public RoomController RoomController;
    public CameraController CameraController;
    public DeskController DeskController;
    public Transform ExplodedPiecesRoot;
    public FromPointsController FromPointsController;
    public GraphicsSettings GraphicsSettings;
    public DeskEvents DeskEvents;
    public PuzzleEvents PuzzleEvents;
    /// <summary>
    /// Lets data saved under either older field name load into DesksSettings.
    /// </summary>
    [FormerlySerializedAs("DesksOfLevels")]
    [FormerlySerializedAs("DesksSettings")]
    public Transform DesksSettings;
    public Transform TheFirstKeyPlace;
    public Transform KeyPlace;
    public LocalizedPrefabsManager LocalizedPrefabsManager;

    /// <summary>
    /// The three video events fire in order: before preparing, once playback has run for two
    /// seconds, and after the video reaches its end.
    /// </summary>
    [SerializeField]
    private UnityEvent _videoWillStart;
    [SerializeField]
    private UnityEvent _videoStarted;
    [SerializeField]
    private UnityEvent _videoPlayed;
    [NonSerialized]
    private VideoPlayer _videoPlayer;
    [NonSerialized]
    private AudioSource _audioSource;

    /// <summary>
    /// Shared scratch lists, not serialized and created afresh in Awake.
    /// </summary>
    [NonSerialized]
    public GameSceneTemp Temp;



    [UsedImplicitly]
    public void CleanupOutOfViewRemover()
    {
        AppSingleton<OutOfViewRemover>.Instance.Cleanup();
    }


    protected override void Awake()
    {
        // Created first so it exists before anything the rest of Awake triggers.
        Temp = new GameSceneTemp();

        _videoWillStart.Invoke();
        base.Awake();
        // SetInitialProgress goes through Instance rather than this, so it stays after base.Awake.
        SetInitialProgress();
        LocalizedPrefabsManager.UpdateLanguageInstant();

        // Applied here from the current settings and again in Start, after any saved frame rate
        // overrides it.
        Application.targetFrameRate = SettingsController.FrameRate;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;

        // The VideoPlayer and AudioSource are taken from this GameObject, and PlayVideoIntro uses
        // them at once.
        _videoPlayer = GetComponent<VideoPlayer>();
        _audioSource = GetComponent<AudioSource>();
        PlayVideoIntro();

        GraphicsSettings.SetPostProcessingEnabled(false);
    }


    private IEnumerator Start()
    {
        // WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(0.1f);
        // Each key is written as 0 when absent, so 0 means no saved value and the reads below
        // never miss.
        if (!PlayerPrefs.HasKey("com.fentalia.kensho.IsFullscreen"))
        {
            PlayerPrefs.SetInt("com.fentalia.kensho.IsFullscreen", 0);
        }
        var isFullscreen = !(PlayerPrefs.GetInt("com.fentalia.kensho.IsFullscreen") == 0);

        if (!PlayerPrefs.HasKey("com.fentalia.kensho.ScreenWidth"))
        {
            PlayerPrefs.SetInt("com.fentalia.kensho.ScreenWidth", 0);
        }
        var width = PlayerPrefs.GetInt("com.fentalia.kensho.ScreenWidth");

        if (!PlayerPrefs.HasKey("com.fentalia.kensho.ScreenHeight"))
        {
            PlayerPrefs.SetInt("com.fentalia.kensho.ScreenHeight", 0);
        }
        var height = PlayerPrefs.GetInt("com.fentalia.kensho.ScreenHeight");

        // A saved 1280 by 720 is applied with the saved fullscreen flag. Otherwise a fullscreen
        // window that differs from the display resolution is resized to match the display.
        if (width > 0 && height > 0)
        {
            Screen.SetResolution(width, height, isFullscreen);
        }
        else if (Screen.fullScreen) // Possibility to return from fullscreen mode on mobile devices.
        {
            if ((Screen.currentResolution.width != Screen.width) || (Screen.currentResolution.height != Screen.height))
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, Screen.fullScreen);
            }
        }

        if (!PlayerPrefs.HasKey("com.fentalia.kensho.Framerate"))
        {
            PlayerPrefs.SetInt("com.fentalia.kensho.Framerate", 0);
        }
        // Persists any defaults just written.
        PlayerPrefs.Save();
        int framerate = PlayerPrefs.GetInt("com.fentalia.kensho.Framerate");
        // A saved 0 keeps the frame rate already in SettingsController.
        if (framerate > 0)
        {
            SettingsController.FrameRate = framerate;
        }
        Application.targetFrameRate = SettingsController.FrameRate;

        GraphicsSettings.SetPostProcessingEnabled(true);
        LocalizedPrefabsManager.UpdateLanguageAsync();
    }



    private void PlayVideoIntro()
    {
        GraphicsSettings.SetPostProcessingEnabled(false);
        // DiscardNewValues stays true until VideoPlayed clears it, just before setting the scale
        // back to 1.
        TimeController.TimeScale = 0f;
        TimeController.DiscardNewValues = true;

        _videoPlayer.prepareCompleted += VideoPrepared;
        _videoPlayer.Prepare();
    }


    private void VideoPrepared(VideoPlayer videoPlayer)
    {
        // The handler unsubscribes itself, so it runs once per Prepare.
        _videoPlayer.prepareCompleted -= VideoPrepared;
        StartCoroutine(PlayVideo());
    }


    private IEnumerator PlayVideo()
    {
        _videoPlayer.Play();
        _audioSource.Play();
        // Realtime waits are unaffected by the time scale, which is zero at this point. After one
        // second both tracks jump to two seconds, and the end event is hooked only after another
        // second.
        yield return new WaitForSecondsRealtime(1.0f);
        _videoPlayer.time = 2.0;
        _audioSource.time = 2.0f;
        yield return new WaitForSecondsRealtime(1.0f);
        _videoPlayer.loopPointReached += VideoPlayed;
        if (SettingsController.IsSoundEnabled)
        {
            // Audio is only unmuted here, so it stays as it is when sound is disabled.
            _audioSource.mute = false;
        }
        _videoStarted.Invoke();
    }


    private void VideoPlayed(VideoPlayer videoPlayer)
    {
        _videoPlayer.loopPointReached -= VideoPlayed;
        TimeController.DiscardNewValues = false;
        TimeController.TimeScale = 1f;
        AfterVideoPlayed();
    }


    private void AfterVideoPlayed()
    {
        GraphicsSettings.SetPostProcessingEnabled(true);
        _videoPlayed.Invoke();
        // Only the two components are destroyed, not this GameObject.
        Destroy(_videoPlayer);
        Destroy(_audioSource);
    }


    private void SetInitialProgress()
    {
        // Progress below ProgressLevel0End is reset to ProgressLevel0Start. For example, with a
        // start of 5 and an end of 20, progress 12 becomes 5 and 30 is kept. The second branch
        // matches only progress at least End but below Start.
        if (Instance.GameProgress.Progress < Instance.GameplaySettings.ProgressLevel0End)
        {
            Instance.GameProgress.SetProgressHard(SceneSingleton<GameScene>.Instance.GameplaySettings.ProgressLevel0Start);
        }
        else
        if (Instance.GameProgress.Progress < Instance.GameplaySettings.ProgressLevel0Start)
        {
            Instance.GameProgress.SetProgressHard(SceneSingleton<GameScene>.Instance.GameplaySettings.ProgressLevel0Start);
        }
    }
}

namespace Fentalia
{
    /// <summary>
    /// Two reusable lists shared through GameScene.Temp; no code here fills them.
    /// </summary>
    public class GameSceneTemp
    {
        public System.Collections.Generic.List<UnityEngine.Collider> ColliderList = new System.Collections.Generic.List<UnityEngine.Collider>();
        public System.Collections.Generic.List<Rigidbody> RigidbodyList = new System.Collections.Generic.List<Rigidbody>();
    }
}

/*
 * Tracks the player's progress step and game number in PlayerPrefs and keeps them aligned with a
 * storage provider. OnEnable loads the no-sync flag, creates and synchronizes the provider, and
 * applies an optional inspector override. It then takes the larger of the local and stored values
 * and wraps progress at or past the maximum back to the endless-level start. Progress changes pass
 * through one private setter that saves locally, raises stored progress only upward, and notifies
 * Changed. Explicit resets are the paths that lower the stored value.
 */
using Fentalia;
using UnityEngine;

public class GameProgress : InspectorPropertiesScriptable
{
    public EventHandlerVoid Changed;
    [SerializeField]
    [ReadOnlyInInspector]
    private int _maxProgress;
    [SerializeField]
    private int _startProgressForEndlessLevel;
    /// <summary>
    /// Changing any of these PlayerPrefs key strings makes previously saved values unreadable under
    /// the new key.
    /// </summary>
    private const string ProgressKey = "GameProgress.Progress";
    private const string OverwriteProgressKey = "GameProgress.OwerwriteProgress";
    private const string InitialProgressKey = "GameProgress.InitialProgress";
    private const string GameNumberKey = "GameProgress.GameNumber";
    private const string DontSyncKey = "GameProgress.DontSync";
    private int _progress;
    private IStorageProvider _storageProvider;
    /// <summary>
    /// When true, values stay local only and stored progress is held at 0.
    /// </summary>
    private bool _dontSync = false;

    public int MaxProgress
    {
        get { return _maxProgress; }
    }

    [InspectorProperty]
    public int Progress
    {
        get { return _progress; }
        private set
        {
            // Setting the same value returns early: nothing is saved and Changed is not raised.
            if (_progress == value)
            {
                return;
            }

            _progress = value;
            PlayerPrefs.SetInt(ProgressKey, _progress);
            PlayerPrefs.Save();
            // Stored progress only rises here: local 5 with stored 8 leaves 8.
            if (_storageProvider != null && !DontSync && _progress > _storageProvider.GameProgress)
            {
                _storageProvider.GameProgress = _progress;
            }

            Changed.Notify();
        }
    }

    [InspectorProperty]
    public bool OverwriteProgress
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so an unset override reads as false and
        // an unset InitialProgress as 0.
        get { return PlayerPrefs.GetInt(OverwriteProgressKey) != 0; }
        set
        {
            PlayerPrefs.SetInt(OverwriteProgressKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    [InspectorProperty]
    public int InitialProgress
    {
        get { return PlayerPrefs.GetInt(InitialProgressKey); }
        set
        {
            PlayerPrefs.SetInt(InitialProgressKey, value);
            PlayerPrefs.Save();
        }
    }

    public bool DontSync
    {
        get { return _dontSync; }
        set
        {
            if (_dontSync == value)
            {
                return;
            }

            _dontSync = value;
            if (_storageProvider != null)
            {
                // Turning sync off clears stored progress to 0. Turning it back on pushes the
                // current local progress, even when that is lower than what was stored. Before
                // OnEnable there is no provider, and only the flag is saved.
                _storageProvider.GameProgress = value ? 0 : _progress;
            }

            PlayerPrefs.SetInt(DontSyncKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public int GameNumber
    {
        get { return PlayerPrefs.GetInt(GameNumberKey); }
        set
        {
            PlayerPrefs.SetInt(GameNumberKey, value);
            PlayerPrefs.Save();

            if (_storageProvider != null && !DontSync && value > _storageProvider.GameNumber)
            {
                _storageProvider.GameNumber = value;
            }
        }
    }

    public void RestartGame()
    {
        // Goes through GameNumber's setter, so the new number is saved and can raise the stored
        // one. Progress then drops to 0, and stored progress is forced to 0 as well, because the
        // Progress setter never lowers it.
        GameNumber++;
        Progress = 0;
        if (_storageProvider != null && !DontSync)
        {
            _storageProvider.GameProgress = 0;
        }
    }

    public void GoNextStep(int progress)
    {
        Progress = progress;
    }

    public void GoPreviousStep(int progress)
    {
        // GoPreviousStep(4) sets progress to 3.
        Progress = progress - 1;
    }

    public void SetProgressHard(int progress)
    {
        Progress = progress;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Read into the field, bypassing the DontSync setter, so loading does not zero stored
        // progress.
        _dontSync = PlayerPrefs.GetInt(DontSyncKey) != 0;

        _storageProvider = StorageProviderFactory.Create();
        if (_storageProvider != null)
        {
            _storageProvider.Synchronize();
        }

        if (OverwriteProgress)
        {
            // Goes through the setter, so the override is persisted; storage takes it even when it
            // is lower, as RestartGame does, so the sync below does not raise it back.
            Progress = InitialProgress;
            if (_storageProvider != null && !DontSync)
            {
                _storageProvider.GameProgress = InitialProgress;
            }
        }
        else
        {
            // Assigned to the field directly, so loading is not treated as a change: nothing is
            // saved and Changed is not raised.
            _progress = PlayerPrefs.GetInt(ProgressKey);
        }

        if (_storageProvider != null)
        {
            if (DontSync)
            {
                return;
            }

            // Stored progress at or past _maxProgress wraps before comparing: max 20, stored 20
            // and start 15 give 15.
            if (_storageProvider.GameProgress >= _maxProgress)
            {
                _storageProvider.GameProgress = _startProgressForEndlessLevel;
            }

            // Local progress below the stored value is raised to it: local 3 and stored 7 give 7.
            if (_progress < _storageProvider.GameProgress)
            {
                Progress = _storageProvider.GameProgress;
            }

            // A higher stored game number wins outright, and progress then follows storage even if
            // the local value was higher.
            if(GameNumber < _storageProvider.GameNumber)
            {
                GameNumber = _storageProvider.GameNumber;
                Progress = _storageProvider.GameProgress;
            }
        }

        // When a provider exists and sync is off, the early return above skips this wrap.
        if (_progress >= _maxProgress)
        {
            Progress = _startProgressForEndlessLevel;
        }
    }
}

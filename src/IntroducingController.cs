/*
 * Decides whether a level or obstacle introduction should play, and records finished ones in
 * PlayerPrefs. A caller prepares one kind, which clears the other kind's id, and then stores a
 * callback through the matching Run method. FinishIntroducing then finishes whichever id is set:
 * it marks it played and invokes the callback, and an obstacle finish also pauses the desk first.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class IntroducingController : MonoBehaviour
{
    /// <summary>
    /// The key is this prefix plus the enum name, for example
    /// IntroducingController_IsPlayed_Level1.
    /// </summary>
    private const string IsPlayedPrefix = "IntroducingController_IsPlayed_";

    private DeskController _deskController;
    private SettingsController _settingsController;

    private IntroducingId _levelId;
    private IntroducingId _obstacleId;

    private Action _afterSpeechAction;



    [UsedImplicitly]
    private void Awake()
    {
        // Cached in Awake, so GameScene must be ready before this component wakes.
        _deskController = GameScene.Instance.DeskController;
        _settingsController = GameScene.Instance.SettingsController;
    }


    public bool PrepareObstacleIntroducingIfNeeded(IntroducingId introducingId)
    {
        // Clearing the other id makes FinishIntroducing pick this kind.
        _levelId = IntroducingId.None;
        if (introducingId == IntroducingId.None || !IsNeedRunIntroducing(introducingId))
        {
            _obstacleId = IntroducingId.None;
            return false;
        }
        _obstacleId = introducingId;
        return true;
    }


    public bool PrepareLevelIntroducingIfNeeded(IntroducingId introducingId)
    {
        _obstacleId = IntroducingId.None;
        if (introducingId == IntroducingId.None || !IsNeedRunIntroducing(introducingId))
        {
            _levelId = IntroducingId.None;
            return false;
        }
        _levelId = introducingId;
        return true;
    }


    /// <summary>
    /// Only stores the callback; a later FinishIntroducing call runs it.
    /// </summary>
    public void RunLevelIntroducing(Action afterSpeechAction)
    {
        _afterSpeechAction = afterSpeechAction;
    }


    public void RunObstacleIntroducing(Action afterSpeechAction)
    {
        _afterSpeechAction = afterSpeechAction;
    }

    [UsedImplicitly]
    public void FinishIntroducing()
    {
        // A set level id takes precedence over an obstacle id.
        if (_levelId != IntroducingId.None)
        {
            FinishLevelIntroducing();
        }
        else if (_obstacleId != IntroducingId.None)
        {
            FinishObstacleIntroducing();
        }
        else
        {
            // Can't be.
        }
    }


    public void FinishLevelIntroducing()
    {
        MarkIntroducingPlayed(_levelId);
        if (_afterSpeechAction != null)
        {
            _afterSpeechAction();
        }
    }


    public void FinishObstacleIntroducing()
    {
        MarkIntroducingPlayed(_obstacleId);
        _deskController.Pause();
        if (_afterSpeechAction != null)
        {
            _afterSpeechAction();
        }
    }




    private bool IsNeedRunIntroducing(IntroducingId introducingId)
    {
        // Level11 is never run as an intro; the settings switch level and obstacle intros off.
        if (introducingId == IntroducingId.Level11 ||
            !(IsLevelIntroducing(introducingId) ? _settingsController.Introducing : _settingsController.Obstacle))
        {
            return false;
        }
        // Otherwise it plays only when it is not yet marked played.
        return !IsIntroducingPlayed(introducingId);
    }


    private bool IsLevelIntroducing(IntroducingId introducingId)
    {
        // This relies on Level1 through Level11 being a contiguous range in the enum.
        return IntroducingId.Level1 <= introducingId && introducingId <= IntroducingId.Level11;
    }


    private bool IsIntroducingPlayed(IntroducingId introducingId)
    {
        // A missing key reads as 0, meaning not played.
        return PlayerPrefs.GetInt(IsPlayedPrefix + introducingId, 0) != 0;
    }


    public void MarkIntroducingPlayed(IntroducingId introducingId, bool isPlayed = true)
    {
        // Passing false resets the flag; Save writes it to disk at once.
        PlayerPrefs.SetInt(IsPlayedPrefix + introducingId, isPlayed ? 1 : 0);
        PlayerPrefs.Save();
    }
}

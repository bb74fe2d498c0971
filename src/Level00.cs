/*
 * Variant of Level with its own completion UI event; on activation it enables key-part generation
 * in the current desk layout once game progress passes the level-0 start value, and starts music
 * and gameplay directly unless opened.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

public class Level00 : Level
{
    [SerializeField] private int _openedPartsCountAfterTutorial;
    [SerializeField] private int _matchesCountToPass = 13;
    protected override UnityEvent LevelCompletedEvent => SceneSingleton<GameScene>.Instance.UIManager.Level1;

    public override void Activate()
    {
        base.Activate();

        if (SceneSingleton<GameScene>.Instance.GameProgress.Progress > SceneSingleton<GameScene>.Instance.GameplaySettings.ProgressLevel0Start)
            CurrentDeskSettings.CanGenerateKeyParts = true;

        if (!IsOpened)
        {
	        PlayLevelMusic();
			StartLevelGameplay();
        }
    } 
}

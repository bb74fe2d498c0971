/*
 * Forwards a sound id to the scene's sound manager, also passing this game object when
 * _playAtThisObject is set.
 */
using Fentalia;
using UnityEngine;

public class SoundLauncher: MonoBehaviour
{
    [SerializeField] private bool _playAtThisObject;

    public void PlaySound(string soundId)
    {
        if (!_playAtThisObject)
        {
            SceneSingleton<GameScene>.Instance.SoundManager.PlaySound(soundId);
        }
        else
        {
            SceneSingleton<GameScene>.Instance.SoundManager.PlaySound(soundId, gameObject);
        }
    }
}

/*
 * Loads the scene named LevelSceneName additively, skipping the load when that scene is already
 * loaded. Unload starts an asynchronous unload by build index, and only for a loaded scene.
 */
using UnityEngine;
using UnityEngine.Serialization;

using UnityEngine.SceneManagement;

public class LevelSceneLoader : MonoBehaviour
{
    #region Fields

    #region Inspector

    /// <summary>
    /// These attributes let data saved under the listed names still fill this field.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("_levelSceneName")]
    [FormerlySerializedAs("LevelSceneName")]
    public string LevelSceneName;

    #endregion

    #endregion

    #region Properties

    public Scene Scene
    {
        get { return SceneManager.GetSceneByName(LevelSceneName); }
    }

    #endregion

    #region Methods

    public void Load()
    {
        if (!SceneManager.GetSceneByName(LevelSceneName).isLoaded)
        {
            SceneManager.LoadScene(LevelSceneName, LoadSceneMode.Additive);
        }
    }

    public void Unload()
    {
        var scene = SceneManager.GetSceneByName(LevelSceneName);

        if (scene.isLoaded)
        {
            SceneManager.UnloadSceneAsync(scene.buildIndex);
        }
    }

    #endregion
}

/*
 * On Awake, deactivates the game object of the scene's DeskController.
 */
using Fentalia;
using UnityEngine;

public class DeskControllerRegistrator : MonoBehaviour
{
    private void Awake()
    {
        SceneSingleton<GameScene>.Instance.DeskController.gameObject.SetActive(false);
    }
}

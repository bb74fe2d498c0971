/*
 * Sends the scene's camera to the configured Point when Launch is called.
 */
using UnityEngine;

public class CameraControllerLauncher : MonoBehaviour
{
    public CameraPoint Point;

    public void Launch()
    {
        Fentalia.SceneSingleton<GameScene>.Instance.CameraController.MoveTo(Point);
    }
}

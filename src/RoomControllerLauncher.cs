/*
 * Forwards an animation event from this object to the scene's RoomController.SetCurrentState.
 */
using UnityEngine;
using Fentalia;

public class RoomControllerLauncher : MonoBehaviour
{
    public void SetCurrentState(AnimationEvent animationEvent)
    {
        GameScene.Instance.RoomController.SetCurrentState(animationEvent);
    }
}

/*
 * Destroys the whole GameObject it sits on when its public Destroy method is called.
 */
using JetBrains.Annotations;
using UnityEngine;

public class CallbackDestroyer : MonoBehaviour
{
    [UsedImplicitly]
    public void Destroy()
    {
        Destroy(gameObject);
    }
}

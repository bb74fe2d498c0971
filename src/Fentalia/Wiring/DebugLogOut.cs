/*
 * Writes a fixed message, set in the inspector, to the Unity console each time its Log inlet is
 * triggered.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Debug Log Out")]
    public class DebugLogOut : NodeBase
    {
        [SerializeField] private string _message;

        [Inlet]
        public void Log()
        {
            Debug.Log(_message);
        }
    }
}

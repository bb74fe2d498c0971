using UnityEngine;

namespace Fentalia
{
    public class BaseEffectBehaviour : MonoBehaviour
    {
    }
}

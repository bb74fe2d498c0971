/*
 * IEffect base: Float0 only stores a value, and Enable and Disable do nothing.
 */
using UnityEngine;

namespace Fentalia
{
    public class BaseEffectBehaviour : MonoBehaviour, IEffect
    {
        public virtual float Float0 { get; set; }
        public virtual void Enable() { }
        public virtual void Disable() { }
    }
}

/*
 * Forwards each incoming float to a named float parameter on an assigned Animator. Input is
 * ignored while the component is disabled or no Animator is set.
 */
using UnityEngine;

namespace Klak.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Animator Parameter Out")]//子メニューに追加
    public class AnimatorParameterOut : NodeBase
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private string _parameterName;

        [Inlet]
        public float parameter
        {
            set
            {
                if (!enabled || _animator == null) return;
                _animator.SetFloat(_parameterName, value);
            }
        }
    }
}

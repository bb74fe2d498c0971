/*
 * Writes an integer into one named parameter of a serialized Animator, either directly or taken
 * from an animation event's integer parameter.
 */
using UnityEngine;

namespace Fentalia
{
	public class AnimatorParameterPatcher : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private string _parameter;


		public void PatchParameter(AnimationEvent animationEvent)
		{
			this.PatchParameter(animationEvent.intParameter);
		}


		public void PatchParameter(int parameterValue)
		{
			_animator.SetInteger(_parameter, parameterValue);
		}
	}
}

/*
 * Builds a one-line debug string naming the animator by its transform's hierarchy path, plus the
 * clip that fired an animation event and the event's time.
 */
using UnityEngine;

namespace Fentalia
{
	public static class AnimationTools
	{
        public static string DebugStringFromAnimationEvent(this Animator animator, AnimationEvent evt)
        {
            return "Animator \"" + animator.transform.HierarchyPath() + "\"" + " clip=\"" + evt.animatorClipInfo.clip.name + "\" time=" + evt.time;
        }
    }


}

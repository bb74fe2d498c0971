/*
 * Plays the state named by an animation event's string parameter on the animator that its integer
 * parameter indexes in Animators.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationLauncher : MonoBehaviour
{
  public List<Animator> Animators;

  public void LaunchAnimation(AnimationEvent animationEvent)
  {
    var animatorIndex = animationEvent.intParameter;
    var animator = Animators[animatorIndex];
    var animationName = animationEvent.stringParameter;

    animator.Play(animationName);
  }
}

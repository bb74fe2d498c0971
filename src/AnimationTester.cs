/*
 * Plays, when Test is called, the animator state named by the first child Text's contents, which
 * Awake reads once.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationTester : MonoBehaviour 
{
  public Animator Animator;
  
  private string _animationName;
  
  
  void Awake()
  {
    _animationName = GetComponentInChildren<Text>().text;
  }

  public void Test()
  {
    Animator.Play(_animationName);
  }
}

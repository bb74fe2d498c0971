/*
 * Inspector data for one emotion, which EmotionController looks up by Id and plays for Duration
 * seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Emotion
{
    public string Id;
    public GameObject Particles;
    public string SoundId;
    public string[] Animations;
    public string[] AnimatorTriggers;
    public UnityEvent Started;
    public UnityEvent Finished;

    public float Duration = 2f;
}

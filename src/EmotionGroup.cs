/*
 * Named, serializable list of emotions, stored as hidden serialized data on EmotionController.
 */
using System;
using UnityEngine;

[Serializable]
public class EmotionGroup
{
    [SerializeField]
    public string Name;
    [SerializeField]
    public Emotion[] Emotions;
}

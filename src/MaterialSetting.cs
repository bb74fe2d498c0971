/*
 * Serializable record linking an Id and a material value string to a Material, an optional
 * SpriteRenderer, two flags and indices into colour and float lists.
 */
using System;
using System.Diagnostics;
using Fentalia;
using UnityEngine;

[Serializable]
public class MaterialSetting
{
    public string Id;

    public string MaterialValue;

    public Material Material;

    public SpriteRenderer SpriteRenderer;

    public bool IsCommon;

    public bool ApplyToCameraBackgroud;

    public int ColorNumber = -1;

    public int FloatNumber = -1;

    /// <summary>
    /// Marked Conditional, so calls to it are removed wherever UNITY_ASSERTIONS is not defined.
    /// </summary>
    [Conditional("UNITY_ASSERTIONS")]
    public void Validate(MonoBehaviour settingsScript, string settingsGroupName,
                              ScriptableObject prevState, NamedColor[] prevColors, NamedFloat[] prevFloats,
                              ScriptableObject currState, NamedColor[] currColors, NamedFloat[] currFloats)
    {
    }
}

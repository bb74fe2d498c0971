/*
 * Asset holding one room look: indexed colours and floats selected by MaterialSetting numbers,
 * plus the bloom and vignette values given to post-processing.
 */
using UnityEngine;
using Fentalia;

public class RoomState : InspectorPropertiesScriptable
{
    [NotReorderable]
    public NamedColor[] StateColors;
    [NotReorderable]
    public NamedFloat[] StateFloats;

    [Space(10)]
    public float BloomThreshold;
    public float BloomIntensity;

    [Space(10)]
    public float VignetteRoundness;
    public float VignetteIntensity;
    public float VignetteSmoothness;

    public Color VignetteColor;
}

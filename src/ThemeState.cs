/*
 * Stores one visual state of a theme: main light settings, bloom and vignette values, and
 * per-group color and float lists that material settings index by ColorNumber and FloatNumber.
 */
using Fentalia;
using UnityEngine;

public class ThemeState : InspectorPropertiesScriptable {
    /// <summary>
    /// Blended between states with GeometryTools.VectorLerpAngle rather than a plain linear lerp.
    /// </summary>
    public Vector3 LightRotation;
    public float LightIntensity;
    public Color LightColor;
    public float LightStrength;

    [Space(10)]
    public float BloomThreshold;
    public float BloomIntensity;

    [Space(10)]
    public float VignetteRoundness;
    public float VignetteIntensity;
    public float VignetteSmoothness;
    public Color VignetteColor;

    [Space(10)]
    [NotReorderable] public NamedColor[] Tile1Colors;
    [NotReorderable] public NamedFloat[] Tile1Floats;
    
    [Space(10)]
    [NotReorderable] public NamedColor[] Tile2Colors;
    [NotReorderable] public NamedFloat[] Tile2Floats;
    
    [Space(10)]
    [NotReorderable] public NamedColor[] Tile3Colors;
    [NotReorderable] public NamedFloat[] Tile3Floats;
    
    [Space(10)]
    [NotReorderable] public NamedColor[] KeyColors;
    [NotReorderable] public NamedFloat[] KeyFloats;
    
    [Space(10)]
    [NotReorderable] public NamedColor[] StoneColors;
    [NotReorderable] public NamedFloat[] StoneFloats;

    [Space(10)]
    [NotReorderable] public NamedColor[] DeskColors;
    [NotReorderable] public NamedFloat[] DeskFloats;
    
    [Space(10)]
    [NotReorderable] public NamedColor[] BackgroundColors;
    [NotReorderable] public NamedFloat[] BackgroundFloats;

    /// <summary>
    /// Resized by Theme to ColorsCount and FloatsCount, and copied into the controller's color
    /// watcher when a state is applied.
    /// </summary>
    [Space(10)]
    [NotReorderable] public NamedColor[] StateColors;
    [NotReorderable] public NamedFloat[] StateFloats;
}

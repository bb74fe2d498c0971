/*
 * Holds a theme's configuration: explosion settings for game events, a list of ThemeState entries,
 * and shared material settings that read each state's StateColors and StateFloats. The two
 * Update*Count methods push the inspector counts into every state. SetBaseExplosionSettions links
 * the event explosion settings to the common ExplosionSettings, and ClearBaseExplosionSettions
 * unlinks them.
 */
using System;
using Fentalia;
using UnityEngine;

public class Theme : InspectorPropertiesScriptable {
    [Header("Main")]
    public string Title;
    public int BackgroundColorNumber;

    [Space(10)]
    [Header("Physics")]
    public ExplosionSettings ExplosionSettings;
    public ExplosionSettings Combo;
    public ExplosionSettings GameOver;
    public ExplosionSettings RenewDesk;
    public ExplosionSettings WasteTileBottom;
    public ExplosionSettings WasteTileLeft;
    public ExplosionSettings WasteTileRight;
    public ExplosionSettings WasteTileTop;
    public ExplosionSettings Titles;
    public ExplosionSettings Combos;

    [NonSerialized] public ExplosionSettings[] WasteTileSettings;

    [Space(10)]
    [Header("Tiles")]
    public GameObject ExplosionParticles;

    [HideInInspector] public Color[] Colors;
    [HideInInspector] public float[] Floats;

    [Space(10)]
    [Header("States")]
    public MaterialSetting[] MaterialSettings;

    public ThemeState[] States;

    public int ColorsCount;
    public int FloatsCount;

    /// <summary>
    /// Array.Resize replaces the array, so the result must be written back. Each state's
    /// StateColors is truncated or padded to ColorsCount, which keeps all states the same length
    /// for per-index blending.
    /// </summary>
    public void UpdateColorsCount() {
        foreach(var state in States) {
            var colors = state.StateColors;
            Array.Resize(ref colors, ColorsCount);
            state.StateColors = colors;
        }
    }

    public void UpdateFloatsCount() {
        foreach(var state in States) {
            var floats = state.StateFloats;
            Array.Resize(ref floats, FloatsCount);
            state.StateFloats = floats;
        }
    }
    
    /// <summary>
    /// Seven of the settings get ExplosionSettings as Parent; Titles and Combos are left unchanged.
    /// </summary>
    public void SetBaseExplosionSettions() {
        Combo.Parent = ExplosionSettings;
        GameOver.Parent = ExplosionSettings;
        RenewDesk.Parent = ExplosionSettings;
        WasteTileBottom.Parent = ExplosionSettings;
        WasteTileLeft.Parent = ExplosionSettings;
        WasteTileRight.Parent = ExplosionSettings;
        WasteTileTop.Parent = ExplosionSettings;
    }

    public void ClearBaseExplosionSettions() {
        Combo.Parent = null;
        GameOver.Parent = null;
        RenewDesk.Parent = null;
        WasteTileBottom.Parent = null;
        WasteTileLeft.Parent = null;
        WasteTileRight.Parent = null;
        WasteTileTop.Parent = null;
    }

    protected override void OnEnable() {
        base.OnEnable();
        
        // This array is not serialized, so it is rebuilt on each enable. Slot 0 stays null, and
        // slots 1 to 4 hold bottom, left, top and right, in that order.
        WasteTileSettings = new ExplosionSettings[5];
        WasteTileSettings[1] = WasteTileBottom;
        WasteTileSettings[2] = WasteTileLeft;
        WasteTileSettings[3] = WasteTileTop;
        WasteTileSettings[4] = WasteTileRight;
    }
}

/*
 * Per-desk configuration: a matrix of starting cell settings, a range for the random tile count,
 * border policies, and flags for key-part generation and endless mode. RandomBorderAndRotation
 * draws a border type and then a rotation from BorderPolicies.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CellSettings
{
    public TileType TileType;
    public CellType CellType;

    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the field names HasKeyPart or Bonus
    /// into this field.
    /// </summary>
    [FormerlySerializedAs("HasKeyPart")]
    [FormerlySerializedAs("Bonus")]
    public Bonus Bonus;
}

[Serializable]
public class DeskSettingsMatrix : Fentalia.InspectorMatrix<DeskSettingsMatrix, CellSettings>
{
}

[DisallowMultipleComponent]
public class DeskSettings : MonoBehaviour
{
    [Fentalia.InspectorMatrix(5, 5)]
    public DeskSettingsMatrix Cells;

    public Fentalia.RangeInt RandomTilesCount = new Fentalia.RangeInt(5, 5);

    [Serializable]
    public class BorderPolicy
    {
        public BorderType Type;
        public TileRotation[] Rotations;
    }

    /// <summary>
    /// By default each of the II, L and C border types allows all four rotations.
    /// </summary>
    public BorderPolicy[] BorderPolicies = new BorderPolicy[]
    {
        new BorderPolicy
        {
            Type = BorderType.II,
            Rotations = new[]
            {
                TileRotation.Angle0,
                TileRotation.Angle90,
                TileRotation.Angle180,
                TileRotation.Angle270
            }
        },
        new BorderPolicy
        {
            Type = BorderType.L,
            Rotations = new[]
            {
                TileRotation.Angle0,
                TileRotation.Angle90,
                TileRotation.Angle180,
                TileRotation.Angle270
            }
        },
        new BorderPolicy
        {
            Type = BorderType.C,
            Rotations = new[]
            {
                TileRotation.Angle0,
                TileRotation.Angle90,
                TileRotation.Angle180,
                TileRotation.Angle270
            }
        }
    };

    /// <summary>
    /// Picks a policy uniformly, then a rotation uniformly within it. Integer Random.Range excludes
    /// its upper bound, so both indices stay in range. With the defaults each of the 12
    /// border–rotation pairs has a 1 in 12 chance. The method returns false with II and Angle0 when
    /// there are no policies or the chosen policy has no rotations, so one empty policy can fail a
    /// draw even when the others are filled.
    /// </summary>
    public bool RandomBorderAndRotation(out BorderType borderType, out TileRotation tileRotation)
    {
        var count = BorderPolicies.Length;

        if (count == 0)
        {
            borderType = BorderType.II;
            tileRotation = TileRotation.Angle0;
            return false;
        }

        var borderPolicy = BorderPolicies[UnityEngine.Random.Range(0, count)];
        count = borderPolicy.Rotations.Length;

        if (count == 0)
        {
            borderType = BorderType.II;
            tileRotation = TileRotation.Angle0;
            return false;
        }

        borderType = borderPolicy.Type;
        tileRotation = borderPolicy.Rotations[UnityEngine.Random.Range(0, count)];
        return true;
    }

    public bool CanGenerateKeyParts = true;
    public bool UseInEndlessMode = true;
}

/*
 * Tags a playground object with an identifier and one of four element kinds.
 */
using Fentalia;
using UnityEngine;

public class PuzzlePlaygroundElement : MonoBehaviour
{
    public enum Type
    {
        Key,
        Target,
        Barrier,
        BarrierButton
    }

    #region Serailized Fields

    [ReadOnlyInInspector] public int Identifier;
    public Type MyType;

    #endregion
}

/*
 * A struct of public fields that groups a bounding box, an offset vector, a modifiers object and a
 * GameObject.
 */
using UnityEngine;

public struct MegaModContext
{
    public MegaBox3         bbox;
    public Vector3          Offset;
    public MegaModifiers    mod;
    public GameObject       go;
}

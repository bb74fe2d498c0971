/*
 * A serializable enum of three data kinds, with Mesh at zero as the default.
 */
using System;

[Serializable]
public enum MegaCacheData
{
    Mesh,
    File,
    Image
}

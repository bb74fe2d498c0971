/// <summary>
/// Three modes, with Normals at zero as the default and Average at two.
/// </summary>
public enum MegaNormType
{
    Normals,
    Vertices,
    Average,
}

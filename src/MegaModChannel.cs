/// <summary>
/// Bit flags with one bit for each value from Verts to Selection; All sets the low fifteen bits, so
/// it covers every named channel.
/// </summary>
public enum MegaModChannel
{
    None					= 0,
	Verts					=	0x0001,
	UV						=	0x0002,
	UV1						=	0x0004,
	UV2						=	0x0008,
	Normals					=	0x0010,
	Tris					=	0x0020,
	Col						=	0x0040,
	Selection				=	0x0080,
	All						=	0x7fff,
}

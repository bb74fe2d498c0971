/// <summary>
/// Four shape kinds numbered zero to three, with Fill as the default.
/// </summary>
public enum MeshShapeType
{
    Fill,
    Tube,
    Box,
    Ribbon,
}

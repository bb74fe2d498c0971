/// <summary>
/// Five job kinds numbered zero to four, with Modifier first and the default.
/// </summary>
public enum MegaJobType
{
    Modifier,
    FaceNormalCalc,
    VertexNormalCalc,
    FaceTangentCalc,
    VertexTangentCalc,
}

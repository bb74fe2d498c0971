/// <summary>
/// Four options numbered zero to three, with SMOOTHALL as the default.
/// </summary>
public enum MegaHoseSmooth
{
    SMOOTHALL,
    SMOOTHNONE,
    SMOOTHSIDES,
    SMOOTHSEGS,
}

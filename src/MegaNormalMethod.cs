/// <summary>
/// Unity at zero is the default, and Mega is one.
/// </summary>
public enum MegaNormalMethod
{
    Unity,
    Mega,
}

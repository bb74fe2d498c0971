/*
 * Serializable record of Progress, DeskGroup and Desk numbers, with a CellSettings layout.
 */
using System;
using Fentalia;

[Serializable]
public class PersistentDeskSettings
{
    public int Progress;
    public int DeskGroup;
    public int Desk;
    public CellSettings[] Layout;
}

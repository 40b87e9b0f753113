/*
 * Plot settings values carried by the publish sheet events.
 */
namespace Solvania.Renvevel.DatabaseServices;

public enum PlotRotation
{
    Degrees000 = 0,
    Degrees090 = 1,
    Degrees180 = 2,
    Degrees270 = 3,
}

public enum PlotPaperUnit
{
    Inches = 0,
    Millimeters = 1,
    Pixels = 2,
}

public enum PlotType
{
    Display = 0,
    Extents = 1,
    Limits = 2,
    View = 3,
    Window = 4,
    Layout = 5,
}

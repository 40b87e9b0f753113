/*
 * A point in model coordinates.
 */
namespace Solvania.Renvevel.Geometry;

/// <summary>
/// Its default value, as in a result built from a keyword, is the origin (0,0,0).
/// </summary>
public struct Point3d
{
    private readonly double m_x;
    private readonly double m_y;
    private readonly double m_z;

    public Point3d(double x, double y, double z)
    {
        m_x = x;
        m_y = y;
        m_z = z;
    }

    public double X { get { return m_x; } }
    public double Y { get { return m_y; } }
    public double Z { get { return m_z; } }

    public override string ToString()
    {
        // Each double is formatted by the current culture, so with a point as decimal mark
        // Point3d(1, 2.5, 0) gives (1,2.5,0).
        return "(" + m_x + "," + m_y + "," + m_z + ")";
    }
}

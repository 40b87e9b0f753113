/*
 * An ordered list of points, as polygons and fences are given.
 */
using System.Collections.ObjectModel;

namespace Solvania.Renvevel.Geometry;

public sealed class Point3dCollection : Collection<Point3d>
{
}

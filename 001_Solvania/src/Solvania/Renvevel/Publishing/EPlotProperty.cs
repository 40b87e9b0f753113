/*
 * A page property and a page resource that a sheet handler can add to the published file.
 */
namespace Solvania.Renvevel.Publishing;

public sealed class EPlotProperty
{
}

public sealed class EPlotResource
{
}

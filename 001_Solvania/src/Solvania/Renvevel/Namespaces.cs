/*
 * Namespaces that the files import and that hold no type the files use.
 */
namespace Solvania.Renvevel.Collections
{
}

namespace Solvania.Renvevel.Colors
{
}

namespace Solvania.Renvevel.Internal
{
}

using UnityEngine;

// *****************************************************************************
// Note: this class is only to provide an interface for any kind of Export Data implementation. It is empty for now.
// *****************************************************************************

namespace Union.Common
{
/// <summary>
/// An empty base class for export data implementations.
/// </summary>
public class ExportDataLayer : LoadableComponent
{
   /* nothing particular */
}

} // namespace Union.Common

/*
 * Adds no behavior to LoadableComponent; it only exposes it in the Add Component menu.
 */
using UnityEngine;

namespace Union.Common
{
[AddComponentMenu("Union/ExportDataHolder")]
public class ExportDataHolder : LoadableComponent
{
   /* nothing particular */
}

}

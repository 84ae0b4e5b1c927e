/*
 * Subclasses SessionLevelSource with no added members; CurrentLevelSource casts to it.
 */
using UnityEngine;

using Union.Session;
using Union.Services;
using Union.Common;

namespace Selrerex
{
    public class TbLevelSource : SessionLevelSource
    {
        public TbLevelSource()
            : base()
        {
        }
    }
}

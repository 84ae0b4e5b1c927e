/*
 * Adds an OptimalFontSize float to the inherited PlatformGlobals.
 */
using UnityEngine;

using Union.Session;
using Union.Services;
using Union.Common;

namespace Selrerex
{
    public class TbPlatformGlobals : PlatformGlobals
    {
        public float OptimalFontSize;
    }
}

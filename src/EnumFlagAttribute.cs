/*
 * Empty marker attribute that Unity property drawers can match on serialized fields.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute{ }

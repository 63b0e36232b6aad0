/*
 * A marker attribute for serialized fields; it declares no members of its own.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute { }

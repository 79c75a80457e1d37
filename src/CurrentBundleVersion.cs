/*
 * Exposes the bundle version as one static read-only string.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
    public static readonly string version = "2.2.1";
}

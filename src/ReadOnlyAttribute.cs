using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
    public readonly bool runtimeOnly;

    /// <summary>
    /// ReadOnlyAttribute
    /// </summary>
    /// <param name="runtimeOnly">경우에따라 play모드 동작에서만 필요시 true</param>
    public ReadOnlyAttribute(bool runtimeOnly = false)
    {
        // Applies to fields only. runtimeOnly defaults to false and is kept for whatever reads
        // this attribute.
        this.runtimeOnly = runtimeOnly;
    }
}

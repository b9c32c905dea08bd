using System;

/// <summary>Marks a panel class as UI logic (written as [Logic] on panels).</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class LogicAttribute : Attribute
{
}

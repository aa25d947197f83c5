// Stand-in for StrangeIoC's global [Inject] attribute: marks a property or field that the injector fills.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class Inject : Attribute
{
}

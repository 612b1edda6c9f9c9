// Stands in for the obfuscator's [NotConverted] marker attribute (no effect here).
using System;

public class NotConvertedAttribute : Attribute
{
}

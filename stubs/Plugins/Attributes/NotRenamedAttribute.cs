// Stands in for the obfuscator's [NotRenamed] marker attribute (no effect here).
using System;

public class NotRenamedAttribute : Attribute
{
}

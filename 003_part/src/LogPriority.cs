using System;

/// <summary>
/// Log levels as bits. DebugLogger tests a channel's mask with (mask &amp; prior) == prior and lets
/// through anything more severe than the mask; ALL holds every bit.
/// </summary>
[Flags]
public enum LogPriority
{
	DEBUG = 1,
	INFO = 2,
	WARNING = 4,
	CRITICAL = 8,
	ALL = DEBUG | INFO | WARNING | CRITICAL,
}

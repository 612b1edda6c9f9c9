/*
 * Declares outcome enums in the muse namespace, two global option enums and a struct of four
 * unsigned 32-bit fields, with no logic of its own.
 */
using UnityEngine;
using System;

#region --------------------------------------------------------------- CORE ---------------------------------------------------------------------

namespace muse {
    public enum CancelableResult { success, error,cancel }
    public enum DismissableResult { success, error, dismiss }
    public enum SimpleResult { success, error }
}

public enum FacebookSessionDefaultAudience
{
	NONE,
	ONLY_ME,
	FRIENDS,
	EVERYONE
}

public enum TTSQueueMode
{
	Flush,
	Add
}


/// <summary>
/// With no access modifier this struct is internal to its assembly, and a default instance has all
/// four fields at zero.
/// </summary>
struct ABCDStruct
{
    public UInt32 A;
    public UInt32 B;
    public UInt32 C;
    public UInt32 D;
};

#endregion -------------------------------------------------------------------------------------------------------------------------------------

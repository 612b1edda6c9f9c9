// Stand-in for the Muse platform's native "muse" library: the two entry points the C# wrapper (Muse.cs) imports, and the platform's key request.
// The stand-in's Java side sends its callbacks by message to the dispatcher object, so that pointer is only accepted;
// the session-key updator is kept, and requestSessionKey (MusePlatform.RequestSessionKey) is the platform asking for a key.

extern "C" void setMuseCallbackDispatcher(void (*dispatcher)(int type, const char *result))
{
	(void)dispatcher;
}

static void (*sessionKeyUpdator)(void *obj) = 0;

extern "C" void setSessionKeyUpdator(void (*updator)(void *obj))
{
	sessionKeyUpdator = updator;
}

extern "C" void requestSessionKey()
{
	if (sessionKeyUpdator != 0)
	{
		sessionKeyUpdator(0);
	}
}

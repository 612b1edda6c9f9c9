// Stand-in for the Muse platform's native "muse" library: the two entry points the C# wrapper (Muse.cs) imports.
// The stand-in's Java side sends its callbacks by message to the dispatcher object, so the pointers are only accepted.

extern "C" void setMuseCallbackDispatcher(void (*dispatcher)(int type, const char *result))
{
	(void)dispatcher;
}

extern "C" void setSessionKeyUpdator(void (*updator)(void *obj))
{
	(void)updator;
}

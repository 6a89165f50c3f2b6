/* Stand-in for AgoraSdk.dll, the real-time audio/video wrapper (BusinessModule.AgoraSdk).
 * Business.Init and the Init command start it and hand it their callback; no channel exists
 * here, so the callback is never called. */
void Init(const char *appId)
{
}

void SetMessageCallback(void *callback)
{
}

/* Stand-in for AgoraSdk.dll, the wrapper of the Agora voice/video engine (BusinessModule.AgoraSdk).
 * Every call reports success (0, or nothing for the void ones) and does nothing else: no channel
 * is joined, nothing is recorded, and the message callback handed in is never called. */
void Init(const char *appId) { }
int JoinChannel(const char *channelname) { return 0; }
int LeaveChannel(void) { return 0; }
int StartAudioTalk(void) { return 0; }
int EndAudioTalk(void) { return 0; }
int StartTalk(void *localview, void *remoteview) { return 0; }
int EndTalk(void) { return 0; }
void UnInit(void) { }
void SetMessageCallback(void *callback) { }
int StartAudioRecord(const char *filepath) { return 0; }
int StopAudioRecord(void) { return 0; }

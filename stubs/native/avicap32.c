/* Stand-in for avicap32.dll, of which Common.Tools.Camera.Count calls capGetDriverDescriptionA
 * before a video talk starts (OldCmmandExecutor.HandleReceiveTalk). It reports success for the
 * index asked and leaves the name and version buffers as given. */
int capGetDriverDescriptionA(short index, char *name, int cbName, char *ver, int cbVer)
{
    return 1;
}

/* Stand-in for winmm.dll, of which Common.Tools.Mics.Count calls waveInGetNumDevs before a video
 * talk starts (OldCmmandExecutor.HandleReceiveTalk). It reports one audio input device and does
 * nothing else. */
unsigned int waveInGetNumDevs(void)
{
    return 1;
}

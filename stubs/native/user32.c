/* Stand-in for user32.dll, of which the background heartbeat (RALTEVEX.Tasks.BgTimeTask.Heartor,
 * through Common.Tools.WindowsApi.GetLastInputTime) calls GetLastInputInfo. It reports success and
 * leaves the structure as given: no input since the machine started. */
int GetLastInputInfo(void *plii)
{
    return 1;
}

/* Called by WindowsApi.SetLastInputTime when a business is ended (Business.EndBusiness): does
 * nothing. */
void mouse_event(unsigned int flags, int dx, int dy, unsigned int data, void *extra)
{
}

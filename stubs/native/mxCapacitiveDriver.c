/* Stand-in for mxCapacitiveDriver.dll, the capture driver of the ZZ fingerprint reader
 * (Finger.ZZFingerSdk). No reader exists here: a capture reports success (0) and leaves the
 * image buffer as it is. */
int mxGetImage(int iDeviceIndex, unsigned char *ptr, int i, int j)
{
    return 0;
}

/* The reader's version is read to tell whether one is plugged in: 0, present (the buffer is left
 * as it is). Cancelling a capture does nothing. */
int mxGetDeviceVersion(int iDeviceIndex, unsigned char *szVersion)
{
    return 0;
}

void mxCancelGetImage(int iDeviceIndex)
{
}

/* Stand-in for mxCapacitiveDriver.dll, the capture driver of the ZZ fingerprint reader
 * (Finger.ZZFingerSdk). No reader exists here: a capture reports success (0) and leaves the
 * image buffer as it is. */
int mxGetImage(int iDeviceIndex, unsigned char *ptr, int i, int j)
{
    return 0;
}

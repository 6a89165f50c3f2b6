/* Stand-in for mxFpDll.dll, the feature library of the ZZ fingerprint reader
 * (Finger.ZZFingerSdk). Each call reports the success value ZZFingerSdk checks and leaves the
 * buffers as they are: feature 1, template merge 1, match 0. */
unsigned int mxGetTzBase64(unsigned char *ptr, unsigned char *pBuf)
{
    return 1;
}

int mxGetMBBase64(unsigned char *byte1, unsigned char *byte2, unsigned char *byte3, unsigned char *byte4)
{
    return 1;
}

int mxFingerMatchBase64(unsigned char *byte1, unsigned char *byte2, int level)
{
    return 0;
}

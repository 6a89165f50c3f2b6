#include <stdio.h>
#include <stdint.h>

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

static void put16(unsigned char *p, uint16_t v) { p[0] = v & 0xff; p[1] = v >> 8; }
static void put32(unsigned char *p, uint32_t v) { put16(p, v & 0xffff); put16(p + 2, v >> 16); }

/* Writes the image (iWidth x iHeight grey levels, one byte each, top row first) as an 8-bit BMP
 * with a grey palette: 0 when written, -1 when the file cannot be made. */
int mxSaveBMP(const char *strFileName, const unsigned char *ptr, int iWidth, int iHeight)
{
    FILE *file = fopen(strFileName, "wb");
    if (file == NULL || ptr == NULL || iWidth <= 0 || iHeight <= 0)
    {
        if (file != NULL)
            fclose(file);
        return -1;
    }
    int stride = (iWidth + 3) & ~3;
    uint32_t offset = 14 + 40 + 256 * 4;
    unsigned char header[14 + 40] = { 'B', 'M' };
    put32(header + 2, offset + (uint32_t)stride * iHeight);
    put32(header + 10, offset);
    put32(header + 14, 40);
    put32(header + 18, iWidth);
    put32(header + 22, iHeight);
    put16(header + 26, 1);
    put16(header + 28, 8);
    put32(header + 34, (uint32_t)stride * iHeight);
    put32(header + 46, 256);
    fwrite(header, 1, sizeof header, file);
    for (int i = 0; i < 256; i++)
    {
        unsigned char grey[4] = { i, i, i, 0 };
        fwrite(grey, 1, 4, file);
    }
    unsigned char pad[3] = { 0 };
    for (int row = iHeight - 1; row >= 0; row--)
    {
        fwrite(ptr + (size_t)row * iWidth, 1, iWidth, file);
        fwrite(pad, 1, stride - iWidth, file);
    }
    return fclose(file) == 0 ? 0 : -1;
}

#include <stdint.h>
#include <string.h>

/* Stand-in for mxFpDll.dll, the feature library of the ZZ fingerprint reader
 * (Finger.ZZFingerSdk), as a small working replacement. The feature of a capture is a digest of
 * its image bytes (24 bytes, 32 base64 characters); a template is the base64 of the three
 * features it was merged from (96 characters); a feature matches a template that holds it. So a
 * capture matches what was enrolled from the same captures, and not a template made from other
 * images. Buffers are the reader's: features and templates hold up to 344 characters and a NUL. */

/* The reader's image, as ZZFingerSdk captures it: 152 x 200 grey levels. */
#define IMAGE_SIZE (152 * 200)
#define DIGEST_SIZE 24
#define FEATURE_LEN 32
#define TEMPLATE_FEATURES 3

static const char BASE64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static void base64(const unsigned char *in, int len, char *out)
{
    for (int i = 0; i < len; i += 3, out += 4)
    {
        uint32_t v = (uint32_t)in[i] << 16 | (uint32_t)in[i + 1] << 8 | in[i + 2];
        out[0] = BASE64[v >> 18 & 63];
        out[1] = BASE64[v >> 12 & 63];
        out[2] = BASE64[v >> 6 & 63];
        out[3] = BASE64[v & 63];
    }
    *out = '\0';
}

/* A feature: exactly FEATURE_LEN base64 characters. */
static int is_feature(const unsigned char *s)
{
    if (s == NULL || strlen((const char *)s) != FEATURE_LEN)
        return 0;
    for (int i = 0; i < FEATURE_LEN; i++)
        if (strchr(BASE64, s[i]) == NULL)
            return 0;
    return 1;
}

/* The feature of an image: three FNV-1a hashes of its bytes, each from another start value. 1 when
 * made, as ZZFingerSdk checks; 0 without an image or a buffer. */
unsigned int mxGetTzBase64(unsigned char *ptr, unsigned char *pBuf)
{
    if (ptr == NULL || pBuf == NULL)
        return 0;
    unsigned char digest[DIGEST_SIZE];
    for (int part = 0; part < DIGEST_SIZE / 8; part++)
    {
        uint64_t hash = 14695981039346656037ULL + (uint64_t)part * 0x9E3779B97F4A7C15ULL;
        for (int i = 0; i < IMAGE_SIZE; i++)
            hash = (hash ^ ptr[i]) * 1099511628211ULL;
        for (int b = 0; b < 8; b++)
            digest[part * 8 + b] = (unsigned char)(hash >> (8 * b));
    }
    base64(digest, DIGEST_SIZE, (char *)pBuf);
    return 1;
}

/* The template of three features (each 24 bytes, so the base64 of the three is their three texts
 * joined) into byte4. 1 when merged, as ZZFingerSdk checks; 0 when a feature is missing. */
int mxGetMBBase64(unsigned char *byte1, unsigned char *byte2, unsigned char *byte3, unsigned char *byte4)
{
    if (!is_feature(byte1) || !is_feature(byte2) || !is_feature(byte3) || byte4 == NULL)
        return 0;
    char *out = (char *)byte4;
    memcpy(out, byte1, FEATURE_LEN);
    memcpy(out + FEATURE_LEN, byte2, FEATURE_LEN);
    memcpy(out + 2 * FEATURE_LEN, byte3, FEATURE_LEN);
    out[TEMPLATE_FEATURES * FEATURE_LEN] = '\0';
    return 1;
}

/* Template byte1 against feature byte2: 0 when one of the template's features is the feature, as
 * ZZFingerSdk checks; -1 otherwise. The level is not used. */
int mxFingerMatchBase64(unsigned char *byte1, unsigned char *byte2, int level)
{
    if (byte1 == NULL || !is_feature(byte2))
        return -1;
    for (int at = 0; at < TEMPLATE_FEATURES * FEATURE_LEN; at += FEATURE_LEN)
    {
        if (memchr(byte1 + at, '\0', FEATURE_LEN) != NULL)
            break;
        if (memcmp(byte1 + at, byte2, FEATURE_LEN) == 0)
            return 0;
    }
    return -1;
}

/* Stand-in for facedetect.dll, the face detector of BusinessModule.FTFaceImp. No image is looked
 * at, converted or written: each call reports the success value FTFaceImp checks (detect 1,
 * save 1, convert 1), init and uninit report 0. */
typedef struct { int left, right, top, bottom; } FTRect;

int FT_FACE_Init(void) { return 0; }

int FT_FACE_UnInit(void) { return 0; }

int FT_FACEDETECT(void *faceBuff, int size, int type, int width, int height, FTRect detect_region)
{
    return 1;
}

int YUV2RGB(void *data, int size, int type, int width, int height, void *rgbdata)
{
    return 1;
}

int YUV_SAVE(void *data, int size, int type, int width, int height, FTRect detect_region, const char *jpgname)
{
    return 1;
}

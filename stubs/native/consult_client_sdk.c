#include <stdio.h>

/* Stand-in for consult_client_sdk.dll, the dispatch-server client (BusinessModule.ConsultSDK).
 * Every call reports success (0) and does nothing else: no connection is made, nothing is
 * recorded or sent, out-arguments are left as they are (but for the face comparison's reply,
 * below), and the callbacks handed in are never called; the tests play the dispatch server by
 * calling them themselves. */
int ConsultSdkInit(void) { return 0; }
int ConsultSdkUnit(void) { return 0; }
int ConsultSetLogMsgCallback(void *callback, void *userdata) { return 0; }

int PharmacistLogin(const char *server_ip, int server_port, const char *name, const char *company,
                    const char *druggist_id, int druggist_type, int service_type, const char *json_str,
                    void *callback, void *user, int open_heart)
{
    return 0;
}

int PharmacistLogout(void) { return 0; }
int PharmacistReceiveTask(const char *bId, const char *jsonparam) { return 0; }
int PharmacistEndTask(int errcode) { return 0; }
int PharmacistHeartbeat(void) { return 0; }
int PharmacistFree(void) { return 0; }
int PharmacistCreateUdpConnection(void) { return 0; }
int PharmacistCloseUdpConnection(void) { return 0; }

int PharmacistStartVideoIntercom(void *local_hwnd, void *remote_hwnd, int width, int height, int frame_rate,
                                 int video_bitrate, int crop_width, int crop_height, int sample_rate,
                                 int channels, int audio_bitrate, int angle)
{
    return 0;
}

int PharmacistStopVideoIntercom(void) { return 0; }
int PharmacistVideoStreamControl(int open) { return 0; }
int PharmacistPushDrug(const unsigned char *drugInfo) { return 0; }

int PharmacistRecordStart(int frame_rate, int video_bitrate, int sample_rate, int channels, int audio_bitrate,
                          const char *video_file_path, const char *audio_file_path)
{
    return 0;
}

int PharmacistRecordStop(void) { return 0; }
int PharmacistSetCMSCallback(void *callback, void *user) { return 0; }
int PharmacistPrescriptionCheckResult(const char *str) { return 0; }
int PharmacistToLeave(void) { return 0; }
int PharmacistReportUser(const char *user_id) { return 0; }
int PharmacistAudioRecordStart(const char *audio_file_path, void *callback, void *user) { return 0; }
int PharmacistAudioRecordStop(void) { return 0; }
int PharmacistPauseService(int pause) { return 0; }
int PharmacistCallbackPhoneUser(const char *phone_num) { return 0; }
int PharmacistOpenFCTalker(void) { return 0; }
int PharmacistOpenAudio(void *remote_hwnd, int sample_rate, int channels, int audio_bitrate) { return 0; }

int PharmacistOpenVideo(void *local_hwnd, void *remote_hwnd, int width, int height, int frame_rate,
                        int video_bitrate, int crop_width, int crop_height, int angle, int camera_index)
{
    return 0;
}

int PharmacistCloseVideo(void) { return 0; }
int PharmacistCloseUdpConnectionImmediate(void) { return 0; }
int PharmacistVideoOpenNotification(void) { return 0; }
int GetTransServers(const char *server_ip, int server_port, char **result) { return 0; }
int PharmacistSendCustomMsg(const char *msg_block) { return 0; }
int PharmacistSetReview(int state) { return 0; }

/* The face-recognition calls (BusinessModule.FTFaceImp). No camera is opened and no frame is
 * sent; the callback is never called (the tests hand frames to FTFaceImp themselves). The camera
 * calls report 0; the face-server calls report 1, the success code FTFaceImp checks: a face is
 * stored, a face is there for every account, and a picture matches the account's face. */
int FaceCameraInit(void *callback, void *userdata) { return 0; }
int FaceCameraStart(void *hwnd, int w, int h, int *actual_w, int *actual_h, int frame, float scale,
                    int *left, int *right, int *top, int *bottom)
{
    return 0;
}
int FaceCameraStop(void) { return 0; }
int FaceStore(const char *ip, int port, const char *face_path, const char *acc) { return 1; }
int FaceClear(const char *ip, int port, const char *acc) { return 0; }
int FaceExist(const char *ip, int port, const char *acc) { return 1; }

/* The faces match: the answer is the face login's reply for the account, written into the buffer
 * of *rsp_buff_len bytes, and *rsp_buff_len becomes its length. */
int FaceComparison(const char *ip, int port, const char *face_path, const char *acc, const char *req_buff,
                   int req_buff_len, char *rsp_buff, int *rsp_buff_len)
{
    int len = snprintf(rsp_buff, *rsp_buff_len, "{\"resultCode\":\"0\",\"resultObject\":{\"account\":\"%s\"}}", acc);
    *rsp_buff_len = len < *rsp_buff_len ? len : *rsp_buff_len - 1;
    return 1;
}

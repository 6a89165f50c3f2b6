/* Stand-in for consult_client_sdk.dll, the dispatch-server client (BusinessModule.ConsultSDK).
 * Each call the tests pass through reports success (0) and does nothing else: no connection is
 * made and the callbacks handed in are never called; the tests call them themselves. */
int PharmacistLogin(const char *server_ip, int server_port, const char *name, const char *company,
                    const char *druggist_id, int druggist_type, int service_type, const char *json_str,
                    void *callback, void *user, int open_heart)
{
    return 0;
}

int PharmacistSetCMSCallback(void *callback, void *user)
{
    return 0;
}

int PharmacistToLeave(void)
{
    return 0;
}

int PharmacistLogout(void)
{
    return 0;
}

int ConsultSdkInit(void)
{
    return 0;
}

int ConsultSdkUnit(void)
{
    return 0;
}

int ConsultSetLogMsgCallback(void *callback, void *userdata)
{
    return 0;
}

/* SetDealHisPresCmd counts only 1 as success for this call. */
int PharmacistSetReview(int state)
{
    return 1;
}

/* ReceiveTaskCmd: the task is started at the dispatch server, then its network link. */
int PharmacistReceiveTask(const char *busi_id, const char *json_param)
{
    return 0;
}

int PharmacistCreateUdpConnection(void)
{
    return 0;
}

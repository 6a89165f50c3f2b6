/* Stand-in for dispatcher_monitor.dll (BusinessModule.DispatchMonitor). The calls report success
 * (SetMaskUsr: true) and do nothing else. */
void SetDispatchServerInfo(const char *ip, int port) { }
int SetMaskUsr(const char *usr_id) { return 1; }

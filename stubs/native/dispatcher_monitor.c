/* Stand-in for dispatcher_monitor.dll (BusinessModule.DispatchMonitor). Business.Init hands it the
 * dispatch server from NetConfig.xml; nothing is monitored here. */
void SetDispatchServerInfo(const char *ip, int port)
{
}

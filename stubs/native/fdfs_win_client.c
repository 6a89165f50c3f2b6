/* Stand-in for fdfs_win_client.dll, the FastDFS client (Common.Tools FdfsSdk). Business.Init
 * starts it; the call reports success (0) and does nothing else. */
int fdfs_client_init(void)
{
    return 0;
}

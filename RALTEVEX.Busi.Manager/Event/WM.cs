namespace RALTEVEX.Busi.Manager.Event
{
    /// <summary>
    /// Windows消息编号
    /// </summary>
    public enum WM : int
    {
        WM_CHAR = 0x0102,
    }
}

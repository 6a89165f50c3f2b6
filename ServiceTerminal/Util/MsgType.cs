namespace WorkStation.UI.Util
{
    /// <summary>
    /// 图文咨询消息类型(1文字 2图片 3药品)，与SendINTMessage的type一致
    /// </summary>
    public enum MsgType : int
    {
        /// <summary>
        /// 文字
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 图片
        /// </summary>
        Image = 2,
        /// <summary>
        /// 药品推荐
        /// </summary>
        DrigReommond = 3,
    }
}

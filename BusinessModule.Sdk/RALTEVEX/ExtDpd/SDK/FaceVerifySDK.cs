namespace RALTEVEX.ExtDpd.SDK
{
    /// <summary>
    /// callback(1初始化码库，2人脸识别，3查询显示器)， （result结果值），（errString错误信息：为Null表示没有出错）
    /// </summary>
    public delegate void FaceOprateResultEvent(int opType, bool result, string strErr);
}

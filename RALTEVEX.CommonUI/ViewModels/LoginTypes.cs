namespace RALTEVEX.CommonUI.ViewModels
{
    /// <summary>
    /// 医生登录方式（DoctorDmn.loginType 的取值，见 DoctorDmn.loginTypeString）
    /// </summary>
    public enum LoginTypes
    {
        账号密码验证 = 0,
        指纹验证 = 1,
        人脸验证 = 2,
        人脸和指纹验证 = 3
    }
}

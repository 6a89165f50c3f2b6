namespace RALTEVEX.Tools
{
    /// <summary>
    /// 把web服务的返回码转成提示文字, 与OldDataOperator中的对照表一致
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// 未知的返回码给出"未知错误:返回码"; 这时若errorMessage不为空, 用errorMessage代替
        /// </summary>
        public static string GetWebServiceErr(int nres, string errorMessage = "")
        {
            string strErr = "";
            switch (nres)
            {
                case 0:
                    strErr = "操作成功";
                    break;
                case -1:
                    strErr = "出现一般错误";
                    break;
                case -2:
                    strErr = "用户名或密码错误";
                    break;
                case -3:
                    strErr = "参数错误";
                    break;
                case -4:
                    strErr = "重复登录";
                    break;
                case -5:
                    strErr = "没有结果";
                    break;
                case -6:
                    strErr = "登录异常";
                    break;
                case -7:
                    strErr = "药剂师医生不存在";
                    break;
                case -8:
                    strErr = "业务不存在";
                    break;
                case -9:
                    strErr = "没有查到信息";
                    break;
                case -10:
                    strErr = "访问hds医院表相关服务接口失败";
                    break;
                case -11:
                    strErr = "电话号码已经存在，不能新建用户";
                    break;
                case -12:
                    strErr = "用户不存在";
                    break;
                case -13:
                    strErr = "用户所使用的卷无效";
                    break;
                case -16:
                    strErr = "用户不支持账号密码登录";
                    break;
                case -17:
                    strErr = "用户不支持指纹登录";
                    break;
                case -31:
                    strErr = "新密码不能与原密码相同";
                    break;
                case -34:
                    strErr = "该用户已被禁用";
                    break;
                case -999:
                    strErr = "系统异常";
                    break;
                case -36:
                    strErr = "每周加班时间不能低于2小时";
                    break;
                case -37:
                    strErr = "每小时工位数不能超过设置工位数";
                    break;
                case -38:
                    strErr = "报班与正常上班/短班冲突";
                    break;
                case -39:
                    strErr = "应提前24小时取消报班";
                    break;
                case -40:
                    strErr = "一个月最多只有3次修改排班的机会";
                    break;
                case -41:
                    strErr = "只能在星期五报班";
                    break;
                case -42:
                    strErr = "无报班权限,请联系管理员";
                    break;
                case -44:
                    strErr = "当前客户端版本过低";
                    break;
                case -45:
                    strErr = "优惠券已失效";
                    break;
                case -46:
                    strErr = "优惠券使用次数不足";
                    break;
                case -47:
                    strErr = "业务已绑定该手机号";
                    break;
                case -49:
                    strErr = "该账号不是连锁药剂师";
                    break;
                default:
                    strErr = "未知错误:" + nres.ToString();
                    break;
            }
    
            string tmpErr = "未知错误:";
            int index = tmpErr.Length;
            try
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    if (strErr.Contains(tmpErr))
                    {
                        strErr = errorMessage;
                    }
                }
            }
            catch
            {
                strErr = tmpErr;
            }
    
            return strErr;
        }
    }
}

// Stand-in for the ActiveX wrapper (AxInterop.AGENTPANELOCXLib) of the InfoBird call-centre agent
// panel, which needs the registered OCX and InfoBird's agent server. It is a plain WinForms control
// with the members the program uses. Initialize only records the application id; with no agent
// server to reach, ActionLogon2 answers through OnAgentLoginFailed, and logout and the hook
// actions, which need a logged-in line, do nothing.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxAGENTPANELOCXLib
{
    public class _DAgentPanelOcxEvents_OnAgentLoginSuccEvent
    {
        public int iClientState;

        public _DAgentPanelOcxEvents_OnAgentLoginSuccEvent(int iClientState)
        {
            this.iClientState = iClientState;
        }
    }

    public class _DAgentPanelOcxEvents_OnAgentLoginFailedEvent
    {
        public string sFailingInfo;

        public _DAgentPanelOcxEvents_OnAgentLoginFailedEvent(string sFailingInfo)
        {
            this.sFailingInfo = sFailingInfo;
        }
    }

    public class _DAgentPanelOcxEvents_OnClientStateChangeEvent
    {
        public int iClientState;

        public _DAgentPanelOcxEvents_OnClientStateChangeEvent(int iClientState)
        {
            this.iClientState = iClientState;
        }
    }

    public class _DAgentPanelOcxEvents_OnCallDeliveredEvent
    {
        public string sCaller;

        public string sCallee;

        public _DAgentPanelOcxEvents_OnCallDeliveredEvent(string sCaller, string sCallee)
        {
            this.sCaller = sCaller;
            this.sCallee = sCallee;
        }
    }

    public class _DAgentPanelOcxEvents_OnChatMsgDeliveredEvent
    {
    }

    public class _DAgentPanelOcxEvents_OnUserLoginInfoEvent
    {
        public int iType;

        public _DAgentPanelOcxEvents_OnUserLoginInfoEvent(int iType)
        {
            this.iType = iType;
        }
    }

    public delegate void _DAgentPanelOcxEvents_OnAgentLoginSuccEventHandler(object sender, _DAgentPanelOcxEvents_OnAgentLoginSuccEvent e);

    public delegate void _DAgentPanelOcxEvents_OnAgentLoginFailedEventHandler(object sender, _DAgentPanelOcxEvents_OnAgentLoginFailedEvent e);

    public delegate void _DAgentPanelOcxEvents_OnClientStateChangeEventHandler(object sender, _DAgentPanelOcxEvents_OnClientStateChangeEvent e);

    public delegate void _DAgentPanelOcxEvents_OnCallDeliveredEventHandler(object sender, _DAgentPanelOcxEvents_OnCallDeliveredEvent e);

    public delegate void _DAgentPanelOcxEvents_OnChatMsgDeliveredEventHandler(object sender, _DAgentPanelOcxEvents_OnChatMsgDeliveredEvent e);

    public delegate void _DAgentPanelOcxEvents_OnUserLoginInfoEventHandler(object sender, _DAgentPanelOcxEvents_OnUserLoginInfoEvent e);

    public class AxAgentPanelOcx : Control, ISupportInitialize
    {
        private bool initialized;

        public event _DAgentPanelOcxEvents_OnAgentLoginSuccEventHandler OnAgentLoginSucc;

        public event _DAgentPanelOcxEvents_OnAgentLoginFailedEventHandler OnAgentLoginFailed;

        public event _DAgentPanelOcxEvents_OnClientStateChangeEventHandler OnClientStateChange;

        public event _DAgentPanelOcxEvents_OnCallDeliveredEventHandler OnCallDelivered;

        public event _DAgentPanelOcxEvents_OnChatMsgDeliveredEventHandler OnChatMsgDelivered;

        public event _DAgentPanelOcxEvents_OnUserLoginInfoEventHandler OnUserLoginInfo;

        /// <summary>The control's saved state from the designer resources; kept as given.</summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Neither appId nor appKey is kept; the only thing remembered is that the call happened,
        /// which decides which message ActionLogon2 reports.
        /// </summary>
        public void Initialize(int appId, string appKey)
        {
            initialized = true;
        }

        public void ActionLogon2(string server, string userName, string passWord, int loginType, string extension)
        {
            // All five arguments are ignored and nothing is contacted: the failure event fires
            // synchronously, before ActionLogon2 returns, with one of two fixed messages chosen by
            // whether Initialize ran first, and with no handler attached the call has no effect.
            string info = initialized ? "无法连接坐席服务器(stand-in: no agent server)" : "坐席控件未初始化";
            OnAgentLoginFailed?.Invoke(this, new _DAgentPanelOcxEvents_OnAgentLoginFailedEvent(info));
        }

        public void ActionLogout()
        {
        }

        public void ActionOffHook()
        {
        }

        public void ActionOnHook()
        {
        }
    }
}

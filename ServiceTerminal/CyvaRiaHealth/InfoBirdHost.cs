/*
 * Wraps a hidden ActiveX agent-panel control inside a WinForms UserControl, so the rest of the
 * program can log an agent in and out and take the phone off or on hook through plain method
 * calls. The constructor builds the control, restores its saved state from the resource file and
 * wires its events to private handlers. Those handlers log each event and pass the useful values
 * to the public callback fields, which callers assign before calling Init and then Login.
 * HookState is a local flag that only OffHook and OnHook set; events from the control never change
 * it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using AxAGENTPANELOCXLib;


namespace WorkStation.UI.CyvaRiaHealth
{
    public class InfoBirdHost : UserControl
    {
        private AxAgentPanelOcx ocx_AgentPanel;

        /// <summary>
        /// Callback for a successful login, given the client state the control reports. If it is
        /// left null, the event is only logged.
        /// </summary>
        public Action<int> loginSuccess;

        /// <summary>
        /// Callback for a failed login. Both the control's failure event and the user-login-info
        /// handler call it.
        /// </summary>
        public Action<string> loginFaild;

        public Action<string, string> callDelivered;

        public Action<int> stateChanged;

        private int hookState;

        private IContainer components = null;

        public int HookState
        {
            get { return hookState; }
            set { hookState = value; }

        }

        /// <summary>
        /// Builds the agent-panel control by hand after the layout setup. The BeginInit and EndInit
        /// calls around it apply the property set, including OcxState, as one initialization.
        /// </summary>
        public InfoBirdHost()
        {
            InitializeComponent();
            // 
            // ocx_AgentPanel
            // 
            this.ocx_AgentPanel = new AxAGENTPANELOCXLib.AxAgentPanelOcx();
            ((System.ComponentModel.ISupportInitialize)(this.ocx_AgentPanel)).BeginInit();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoBirdHost));
            this.ocx_AgentPanel.Enabled = true;
            this.ocx_AgentPanel.Location = new System.Drawing.Point(200, -1);
            this.ocx_AgentPanel.Name = "ocx_AgentPanel";
            // The saved control state is read from this class's resources under the key named
            // here.
            this.ocx_AgentPanel.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ocx_AgentPanel.OcxState")));
            this.ocx_AgentPanel.Size = new System.Drawing.Size(71, 26);
            this.ocx_AgentPanel.TabIndex = 10;
            // The control stays invisible; the host uses it only for its methods and events.
            this.ocx_AgentPanel.Visible = false;
            this.ocx_AgentPanel.OnAgentLoginSucc += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnAgentLoginSuccEventHandler(this.ocx_AgentPanel_OnAgentLoginSucc);
            this.ocx_AgentPanel.OnAgentLoginFailed += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnAgentLoginFailedEventHandler(this.ocx_AgentPanel_OnAgentLoginFailed);
            this.ocx_AgentPanel.OnClientStateChange += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnClientStateChangeEventHandler(this.ocx_AgentPanel_OnClientStateChange);
            this.ocx_AgentPanel.OnCallDelivered += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnCallDeliveredEventHandler(this.ocx_AgentPanel_OnCallDelivered);
            this.ocx_AgentPanel.OnChatMsgDelivered += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnChatMsgDeliveredEventHandler(this.ocx_AgentPanel_OnChatMsgDelivered);
            this.ocx_AgentPanel.OnUserLoginInfo += new AxAGENTPANELOCXLib._DAgentPanelOcxEvents_OnUserLoginInfoEventHandler(this.ocx_AgentPanel_OnUserLoginInfo);
            this.Controls.Add(this.ocx_AgentPanel);
            ((System.ComponentModel.ISupportInitialize)(this.ocx_AgentPanel)).EndInit();
        }

        /// <summary>
        /// 是否注册了ocx，未注册不会能重启
        /// </summary>
        /// <returns></returns>
        public static bool IsOcxRegistered()
        {
            // Registration is probed by building a whole host, and any exception during that
            // construction counts as not registered.
            try
            {
                InfoBirdHost host = new InfoBirdHost();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ocx_AgentPanel_OnAgentLoginFailed(object sender, _DAgentPanelOcxEvents_OnAgentLoginFailedEvent e)
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog($"infoBird ocx_AgentPanel_OnAgentLoginFailed e.sFailingInfo={e.sFailingInfo}");
            loginFaild?.Invoke(e.sFailingInfo);
        }

        private void ocx_AgentPanel_OnAgentLoginSucc(object sender, _DAgentPanelOcxEvents_OnAgentLoginSuccEvent e)
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog($"infoBird ocx_AgentPanel_OnAgentLoginSucc e.iClientState={e.iClientState}");
            loginSuccess?.Invoke(e.iClientState);
        }

        private void ocx_AgentPanel_OnCallDelivered(object sender, _DAgentPanelOcxEvents_OnCallDeliveredEvent e)
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog($"infoBird ocx_AgentPanel_OnCallDelivered e.sCaller={e.sCaller}，e.sCallee={e.sCallee}");
            callDelivered?.Invoke(e.sCaller, e.sCallee);
        }

        private void ocx_AgentPanel_OnChatMsgDelivered(object sender, _DAgentPanelOcxEvents_OnChatMsgDeliveredEvent e)
        {
        }

        /// <summary>
        /// Passes the new state on without logging it, unlike the other handlers, and leaves
        /// hookState unchanged.
        /// </summary>
        private void ocx_AgentPanel_OnClientStateChange(object sender, _DAgentPanelOcxEvents_OnClientStateChangeEvent e)
        {
            stateChanged?.Invoke(e.iClientState);
        }
        private void ocx_AgentPanel_OnUserLoginInfo(object sender, _DAgentPanelOcxEvents_OnUserLoginInfoEvent e)
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog($"infoBird ocx_AgentPanel_OnUserLoginInfo e.iType={e.iType}");
            // Only type 4 is acted on: it is reported to loginFaild as a wrong account or
            // password. Every other type is only logged.
            switch (e.iType)
            {
                case 4:
                    loginFaild?.Invoke("账号密码错误");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public void Init()
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog("InfoBirdHost Init");
            // Must run before Login, so that the control is ready for ActionLogon2.
            ocx_AgentPanel.Initialize(1, "123");
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        public void Login(string userName, string passWord)
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog("InfoBirdHost Login");
            // Only the user name and password are passed, and the other arguments stay empty or
            // zero. The result comes later through the login events rather than as a return value.
            ocx_AgentPanel.ActionLogon2("", userName, passWord, 0, "");
        }

        /// <summary>
        /// 签出
        /// </summary>
        public void LoginOut()
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog("InfoBirdHost LoginOut");
            ocx_AgentPanel.ActionLogout();
        }

        /// <summary>
        /// 拿起话机
        /// </summary>
        public void OffHook()
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog("InfoBirdHost OffHook");
            ocx_AgentPanel.ActionOffHook();
            // hookState is set right after the call, whether or not the control acted on it;
            // OnHook resets it to 0 the same way.
            hookState = 1;
        }

        /// <summary>
        /// 挂断
        /// </summary>
        public void OnHook()
        {
            global::Common.Tools.CommandLog.GetLog().WriteLog("InfoBirdHost OnHook");
            ocx_AgentPanel.ActionOnHook();
            hookState = 0;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The agent panel sits in Controls, so
            // the base Dispose releases it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InfoBirdHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InfoBirdHost";
            this.Size = new System.Drawing.Size(10, 10);
            this.ResumeLayout(false);

        }
    }
}

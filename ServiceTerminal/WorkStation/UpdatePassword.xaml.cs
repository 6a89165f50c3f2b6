/*
 * Window for changing a password. It is opened with an account name and shows that name on load.
 * When confirmed, it validates the four input fields and sends MD5-hashed old and new passwords to
 * Business.WebUpdatePassword, passing itself as the receiver. The confirm button stays disabled
 * until ShowResult reports back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using System.Web.Security;
using System.Security.Cryptography;
	
namespace WorkStation
{
	/// <summary>
	/// UpdatePassword.xaml 的交互逻辑
	/// </summary>
	public partial class UpdatePassword : System.Windows.Window
	{	
		public UpdatePassword(string account)
		{
			InitializeComponent();
			this.account = account;
		}	

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				this.DragMove();
			}
		}
		/// <summary>
		/// Set by the constructor and copied into the Account box on load; after a successful
		/// change it holds the account that was updated.
		/// </summary>
		public string account = "";

		/// <summary>
		/// Checks run in order and stop at the first failure, showing a single notice; the two new
		/// passwords must match exactly.
		/// </summary>
		private bool CheckInput()
		{
			if (Account.Text.Length == 0)
			{
				Controler.GetInstance().ShowNotice("请输入账号", 1.5);
				return false;
			}

			if (OldPassword.Password.Length == 0)
			{
				Controler.GetInstance().ShowNotice("请输入旧密码", 1.5);
				return false;
			}

			if (NewPassword.Password.Length == 0)
			{
				Controler.GetInstance().ShowNotice("请输入新密码", 1.5);
				return false;
			}

			if (NewPassword2.Password.Length == 0)
			{
				Controler.GetInstance().ShowNotice("请输入确认新密码", 1.5);
				return false;
			}
			if (NewPassword.Password != NewPassword2.Password)
			{
				Controler.GetInstance().ShowNotice("两次输入的新密码不一致", 1.5);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Receives the outcome of the update request: success closes the window, while failure
		/// shows the error message and re-enables the button so the user can retry.
		/// </summary>
		public void ShowResult(bool result, Exception error)
		{
			if (result)
			{
				this.account = Account.Text;
				Controler.GetInstance().ShowNotice("修改密码成功！", 1.5);
				this.Close();
			}
			else
			{
				Controler.GetInstance().ShowError(error.Message, 1.5);
				BtnConfirm.IsEnabled = true;
			}
		}

		private void BtnConfirm_Click(object sender, RoutedEventArgs e)
		{
			if(!CheckInput())		   
			{
				return;
			}
			// Both passwords are sent as lowercased MD5 hex, since this method returns uppercase
			// hex.
			string oldpassword =  FormsAuthentication.HashPasswordForStoringInConfigFile(OldPassword.Password, "MD5").ToLower();
			string newpassword = FormsAuthentication.HashPasswordForStoringInConfigFile(NewPassword.Password, "MD5").ToLower();
			Business.GetInstance().WebUpdatePassword(Account.Text, oldpassword, newpassword, this);
			// Disabled after sending so that no second request goes out while waiting for
			// ShowResult.
			BtnConfirm.IsEnabled = false;
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Only pre-fills the box; the user may edit it, and the edited text is what gets sent.
			Account.Text = account;
		}
	}
}

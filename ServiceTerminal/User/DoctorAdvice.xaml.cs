/*
 * Shows a doctor advice form in a draggable window. It either takes a new advice for a phone user
 * or, after SetHealthAssess, displays an existing assessment with the submit button hidden.
 * Submitting checks the four text fields and uploads them through Business with the doctor's
 * account and name. The button stays disabled until ShowResult reports the outcome. On success,
 * SubmmitedEvent subscribers are notified before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.User {
	public partial class DoctorAdvice : Window {
		public EventHandler SubmmitedEvent;

		PhoneUser userInfo;

		/// <summary>
		/// A value of 1 means view mode. It stays 0 unless SetHealthAssess runs, and that call must
		/// come before the window loads for the fields to be filled.
		/// </summary>
		int type;
		JSHealthAssess healthAssess;

		public DoctorAdvice(PhoneUser userInfo) {
			InitializeComponent();
			this.userInfo = userInfo;
		}

		public void SetHealthAssess(JSHealthAssess healthAssess) {
			this.healthAssess = healthAssess;
			type = 1;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			UserName.Text = userInfo.nickName;
			// Only "W" selects female; any other value, null included, selects male.
			if (userInfo.sex == "W") {
				RbFemale.IsChecked = true;
			} else {
				RbMale.IsChecked = true;
			}
			Age.Text = userInfo.age;
			DoctorName.Text = DoctorDmn.Instance.fullName;
			// Today's date as yyyy-MM-dd; this text is what Submmit_Click sends as the report
			// date.
			ReportDate.Content = DateTime.Now.ToString("yyyy-MM-dd");

			if (type == 1) {
				Submmit.Visibility = Visibility.Hidden;
				OrgName.Text = healthAssess.asmtUnit;
				ReportName.Text = healthAssess.asmtName;
				DoctorName.Text = healthAssess.doctorName;
				ReportSum.Text = healthAssess.resultCtnt;
				ReportDetail.Text = healthAssess.detailCtnt;
				ReportDate.Content = healthAssess.createTime;
			}
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			try {
				if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
					this.DragMove();
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Checks the fields in a fixed order and stops at the first one that is blank after
		/// trimming, so the notice names only that field.
		/// </summary>
		public bool CheckInput() {
			if (ReportName.Text.Trim().Length == 0) {
				Controler.GetInstance().ShowNotice("请输入建议名称", 1.5);
				return false;
			} else if (OrgName.Text.Trim().Length == 0) {
				Controler.GetInstance().ShowNotice("请输入建议单位", 1.5);
				return false;
			} else if (ReportSum.Text.Trim().Length == 0) {
				Controler.GetInstance().ShowNotice("请输入医生建议", 1.5);
				return false;
			} else if (ReportDetail.Text.Trim().Length == 0) {
				Controler.GetInstance().ShowNotice("请输入建议详情", 1.5);
				return false;
			}
			return true;
		}

		public void ShowResult(bool br, Exception ex) {
			try {
				if (br) {
					if (SubmmitedEvent != null) {
						SubmmitedEvent.Invoke(this, null);
					}
					this.Close();
				} else {
					Controler.GetInstance().ShowNotice("提交建议失败：" + ex.Message, 1.5);
					Submmit.IsEnabled = true;
				}
			} catch (Exception) {
			}
		}

		private void Submmit_Click(object sender, RoutedEventArgs e) {
			if (!CheckInput()) {
				return;
			}
			Business.GetInstance().UploadUserHealthAssess(Convert.ToInt64(userInfo.userid), DoctorDmn.Instance.account, 
				1, OrgName.Text.Trim(), "健康指数", 0, 0, "医生建议", ReportSum.Text.Trim(), "建议详情", ReportDetail.Text.Trim(), 
				ReportDate.Content.ToString(), DoctorDmn.Instance.fullName, ReportName.Text.Trim(), this);
			// Stays disabled until ShowResult re-enables it after a failure, which prevents a
			// second upload while one is pending.
			Submmit.IsEnabled = false;
		}

		private void Rb_Checked(object sender, RoutedEventArgs e) {

		}
	}
}

/*
 * Hosts a detail view for one business record in a draggable window, choosing the view from the
 * type code given to the constructor. On load it adds a matching control to MainArea, sized to the
 * area's width, and passes that control with the record id to a Business detail request. Type "8"
 * adds nothing at first: it passes the window itself, and ShowIntQuestion is the public method
 * that adds the question control. Unknown type codes leave MainArea empty.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WorkStation.UI.Chat;

namespace WorkStation.UI.User {
	public partial class BusinessDetail : Window {
		/// <summary>
		/// The type code, record id and account are fixed at construction and read only in
		/// Window_Loaded.
		/// </summary>
		string busiType = "";
		long dataId = -1;
		string account = "";
		public BusinessDetail(string busiType, long dataId, string account) {
			InitializeComponent();
			this.busiType = busiType;
			this.dataId = dataId;
			this.account = account;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			String key = busiType;
			switch (key) {
				case "1":
				case "2":
				case "6":
					ConsultInfo info = new ConsultInfo();
					// Width comes from MainArea.ActualWidth at load time, so layout must already
					// have measured MainArea.
					info.Width = MainArea.ActualWidth;
					info.window = this;
					MainArea.Children.Add(info);
					Business.GetInstance().GetConsultDetail(dataId, info);
					break;
				case "3":
					MeasureInfo mInfo = new MeasureInfo(null);
					mInfo.Width = MainArea.ActualWidth;
					MainArea.Children.Add(mInfo);
					Business.GetInstance().GetMeasureDetail(dataId, mInfo);
					break;
				case "4":
					TreatInfo rInfo = new TreatInfo(null);
					rInfo.Width = MainArea.ActualWidth;
					MainArea.Children.Add(rInfo);
					Business.GetInstance().GetCaseDetail(dataId, rInfo);
					break;
				case "8":
					// Only this type sends the account; the other types look up details by id
					// alone.
					Business.GetInstance().GetINTQuestion(account, dataId, this);
					break;
				case "10":
					MeasureInfo ma = new MeasureInfo(null);
					ma.Width = MainArea.ActualWidth;
					MainArea.Children.Add(ma);
					Business.GetInstance().GetManualMeasureDetail(dataId, ma);
					break;
				default:
					break;
			}
		}

		public void ShowIntQuestion(INTQuestion question) {
			INTConsult.INTQuestionItem questionItem = new INTConsult.INTQuestionItem(question);
			questionItem.Width = MainArea.ActualWidth;
			MainArea.Children.Add(questionItem);
		}

		private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			try {
				if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
					this.DragMove();
				}
			} catch(Exception) {
			}
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}

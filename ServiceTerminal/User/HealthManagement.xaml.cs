/*
 * Shows a user's health records in four tabs: health plans, doctor recommendations, revisits and
 * home services. A popup menu opens dialogs for creating new entries. Selecting a tab stores its
 * number in currentType, clears the list and asks Business for the first page, passing this
 * control as the receiver; ShowAssess, ShowRecommands, ShowUserRevise and ShowDoctorVisit then add
 * items for tabs 0 to 3. Each Show method ignores results for a tab that is no longer current, and
 * scrolling to the bottom requests the next page for tabs 0, 1 and 3. SetUserInfo must run before
 * the control loads, because the first fetch and every request read userInfo.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WorkStation.UI.Chat;
using WorkStation.UI.Menu;
using RALTEVEX.Domain;

namespace WorkStation.UI.User {
	public partial class HealthManagement : UserControl {
		private List<NaviMenuItem> menuItems = new List<NaviMenuItem>();
		/// <summary>
		/// Width of each tab and the step of the underline animation, so tab n's underline sits at
		/// n * 80 pixels.
		/// </summary>
		private double itemWith = 80;

		/// <summary>
		/// Paging state shared by tab switches and scroll loading. page is 1-based and each request
		/// asks for 10 rows.
		/// </summary>
		int page = 1;
		int rows = 10;

		PhoneUser userInfo;

		PopupMenu popMenu;

		/// <summary>
		/// Number of the tab whose results are accepted; the Show methods compare against it
		/// through IsMenuChecked.
		/// </summary>
		int currentType = 0;

		/// <summary>
		/// Set only after Init completes without an exception, so a later Loaded event does not add
		/// the tabs and popup items a second time.
		/// </summary>
		bool bInit = false;
		public bool showDialog = false;
		public HealthManagement() {
			InitializeComponent();
		}

		/// <summary>
		/// Vertical offset at which the last page load was triggered. Each paged tab switch resets
		/// it to 0 so scrolling in the new list pages again.
		/// </summary>
		private double oldoffset = 0;

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			if (!bInit) {
				Init();
			}
		}
		private void Init() {
			try {
				InitNaviMenus();
				InitPopMenus();
				// Without a user the first list is not requested; tab 0 shows as selected but
				// stays empty.
				if (userInfo != null) {
					Business.GetInstance().GetUserHealthAssess(Convert.ToInt64(userInfo.userid), page, rows, this); 
				}
				
				bInit = true;
			} catch (Exception) { 
			
			}
		}

		public void SetUserInfo(PhoneUser userInfo) {
			this.userInfo = userInfo;
		}

		private void InitNaviMenus() {
			try {
				NaviMenuItem item = new NaviMenuItem(0, "健康计划");
				SwitchBar.Children.Add(item);
				menuItems.Add(item);
				item.IsSelected = true;

				item = new NaviMenuItem(1, "医生推荐");
				SwitchBar.Children.Add(item);
				menuItems.Add(item);

				item = new NaviMenuItem(2, "回访");
				SwitchBar.Children.Add(item);
				menuItems.Add(item);
				item = new NaviMenuItem(3, "上门服务");
				SwitchBar.Children.Add(item);
				menuItems.Add(item);

				foreach (NaviMenuItem menu in menuItems) {
					menu.Width = itemWith;
					menu.ItemSelectedEvent += OnMenuSelected;
				}
			} catch {

			}
		}

		private void InitPopMenus() {
			try { 
				// The popup is created once and reused; only sbAdd_MouseUp shows it.
				popMenu = new PopupMenu(1);
				popMenu.AddMenuItem(0, "健康计划", false);
				popMenu.AddMenuItem(1, "医生建议", false);
				popMenu.AddMenuItem(2, "医生推荐", false);
				popMenu.AddMenuItem(3, "回访计划", false);
				popMenu.AddMenuItem(4, "新建回访", false);
				popMenu.AddMenuItem(5, "上门服务", false);
				popMenu.ItemSelectedEvent += OnPopMenuSelected;
			} catch {

			}
		}

		public void OnPopMenuSelected(object sender, MenuItemSelectArgs args) {
			try {
				switch (args.type) {
					case 0:
						// Each dialog gets OnItemSubmmited as its callback, which reloads the tab
						// that lists that kind of item.
						Controler.GetInstance().LoadHealthAssessWindow(userInfo, OnItemSubmmited);
						break;
					case 1:
						Controler.GetInstance().LoadDoctoAdviceWindow(userInfo, OnItemSubmmited);
						break;
					case 2:
						Controler.GetInstance().LoadDoctoRecommandWindow(userInfo, OnItemSubmmited);
						break;
					case 3:
						// Takes the first 8 of the Guid's 16 bytes as a signed 64-bit id, so the
						// value can be negative.
						long revisitId = BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
						RvPlanTimeWin rvTimeWin = new RvPlanTimeWin(Convert.ToInt64(userInfo.userid), revisitId, 4, 0, 0);
						rvTimeWin.ShowDialog();
						break;
					case 4:
						long revisitId1 = BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
						// The new id is stored on userInfo before the chat control is opened with
						// that user.
						userInfo.revisitId = revisitId1;
						Controler.GetInstance().LoadINTChatControl(0, userInfo, null, null, 4, -1, userInfo,null);
						break;
					case 5:
						Controler.GetInstance().LoadHomeServiceWindow(userInfo, OnItemSubmmited);
						break;
					default:
						break;
				}
			} catch {
 
			}
		}

		public void OnItemSubmmited(object sender, object args) {
			// Advice reloads tab 0 together with assessments, recommendations reload tab 1 and
			// home services reload tab 3. Other senders do nothing.
			if (sender is HealthAssess || sender is DoctorAdvice) {
				this.OnMenuSelected(null, 0);
			} else if (sender is DoctorRecommand) {
				this.OnMenuSelected(null, 1);
			} else if (sender is HomeServiceWindow) {
				this.OnMenuSelected(null, 3);
			}
		}

		public void OnMenuSelected(object sender, object args) {
			try {
				int id = 0;
				// A tab click passes the NaviMenuItem as sender. Code calls pass null with the tab
				// number boxed in args, and with both null, tab 0 is used.
				if (sender != null) {
					id = ((NaviMenuItem)sender).MenuId;
				} else if (args != null) {
					id = (int)args;
				}
				// Slides the underline from its current margin to id * itemWith over 0.15 s; for
				// example, tab 2 ends at a left margin of 160.
				ThicknessAnimation widthAnim1 = new ThicknessAnimation(MenuItemDockLine.Margin, new Thickness(id * itemWith, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.15)));
				MenuItemDockLine.BeginAnimation(MarginProperty, widthAnim1);
				switch (id) {
					case 0:
						currentType = 0;
						oldoffset = 0;
						HealthScroll.ScrollToTop();
						HealthArea.Children.Clear();
						page = 1;
						Business.GetInstance().GetUserHealthAssess(Convert.ToInt64(userInfo.userid), page, rows, this);
						break;
					case 1:
						currentType = 1;
						oldoffset = 0;
						HealthScroll.ScrollToTop();
						HealthArea.Children.Clear();
						page = 1;
						Business.GetInstance().GetDoctorRecommands(Convert.ToInt64(userInfo.userid), page, rows, this);
						break;
					// The revisit list is fetched whole: page and oldoffset are left unchanged,
					// and scroll loading skips this tab.
					case 2:
						currentType = 2;
						HealthArea.Children.Clear();
						if (userInfo != null) {
							Business.GetInstance().GetUserRevise(DoctorDmn.Instance.account, Convert.ToInt64(userInfo.userid), this);
						}
						break;
					case 3:
						currentType = 3;
						oldoffset = 0;
						HealthScroll.ScrollToTop();
						HealthArea.Children.Clear();
						page = 1;
						if (userInfo != null) {
							Business.GetInstance().GetUserDoctorVisitInfos(Convert.ToInt64(userInfo.userid), userInfo.signId, DoctorDmn.Instance.account, page, rows, this);
						}
						break;
					default:
						break;
				}
				// Clears only the first other tab still marked selected, then stops.
				foreach (NaviMenuItem item in menuItems) {
					if (item.IsSelected && item.MenuId != id) {
						item.IsSelected = false;
						break;
					}
				}
			} catch { 
			
			}
		}

		public void ShowAssess(List<JSHealthAssess> assesses) { 
			try{
				if (!IsMenuChecked(0)) {
					return;
				}
				foreach (JSHealthAssess assess in assesses) {
					AssessItem item = new AssessItem();
					// Items are 20 narrower than the area, which leaves room for the 10-pixel left
					// and right margins.
					item.Width = HealthArea.ActualWidth - 20;
					item.SetUser(userInfo);
					item.SetAssess(assess);
					item.Margin = new Thickness(10, 5, 10, 5);
					HealthArea.Children.Add(item);
				}
			} catch (Exception) {
			
			}
		}

		public void ShowRecommands(List<JSDoctorRecommand> recommands) {
			try {
				if (!IsMenuChecked(1)) {
					return;
				}
				foreach (JSDoctorRecommand recommand in recommands) {
					RecommandItem item = new RecommandItem();
					item.Width = HealthArea.ActualWidth - 20;
					item.SetUser(userInfo);
					item.SetRecommand(recommand);
					item.Margin = new Thickness(10, 5, 10, 5);
					HealthArea.Children.Add(item);
				}
			} catch (Exception) {
			
			}
		}

		public void ShowUserRevise(List<UserRvResult> list) {
			try {
				if (!IsMenuChecked(2)) {
					return;
				}
				foreach (UserRvResult rv in list) {
					FansDetailItem rvItem = new FansDetailItem(rv, userInfo);
					// Width is set only when the area is wider than 30. Before layout ActualWidth
					// is 0, and WPF rejects a negative Width.
					if (HealthArea.ActualWidth - 30 > 0) {
						rvItem.Width = HealthArea.ActualWidth - 30;
					}
					rvItem.Margin = new Thickness(10, 10, 10, 0);
					HealthArea.Children.Add(rvItem);
				}
			} catch {
 
			}
		}

		public void ShowDoctorVisit(DoctorVisitList list) {
			try {
				if (!IsMenuChecked(3)) {
					return;
				}
				// Items come from list.result. If the list or its result is null, the catch is
				// reached and nothing is added.
				foreach (DoctorVisit visit in list.result) {
					HomeServiceItem item = new HomeServiceItem(userInfo, visit);
					item.Width = HealthArea.ActualWidth - 30;
					item.Margin = new Thickness(10,10,10,0);
					HealthArea.Children.Add(item);
				}
			} catch {
 
			}
		}

		private bool IsMenuChecked(int type) {
			if (type == currentType) {
				return true;
			}
			return false;
		}

		private void HealthScroll_ScrollChanged(object sender, ScrollChangedEventArgs e) {
			ScrollViewer viewer = (ScrollViewer)sender;
			// Loads more only when the offset has grown past the last trigger point and reached
			// the bottom, so scrolling back to the same bottom does not request the same page
			// twice. Appended items raise ScrollableHeight, which allows the next trigger.
			if (viewer.VerticalOffset > oldoffset && viewer.VerticalOffset == viewer.ScrollableHeight) {
				oldoffset = viewer.VerticalOffset;
				// page also advances on tab 2, which has no paged request here.
				page++;
				if (currentType == 0) {
					Business.GetInstance().GetUserHealthAssess(Convert.ToInt64(userInfo.userid), page, rows, this);
				} else if (currentType == 1) {
					Business.GetInstance().GetDoctorRecommands(Convert.ToInt64(userInfo.userid), page, rows, this);
				} else if (currentType == 3) {
					Business.GetInstance().GetUserDoctorVisitInfos(Convert.ToInt64(userInfo.userid), userInfo.signId, DoctorDmn.Instance.account, page, rows, this);
				}
			}
		}

		#region 菜单处理
		private void sbAdd_MouseUp(object sender, MouseButtonEventArgs e) {
			try {
				if (popMenu != null) {
					Window win = Window.GetWindow(this);
					// Places the popup 90 pixels left of the host window's right edge and 70 below
					// its top, kept above other windows.
					popMenu.Left = win.Left + win.Width - 90;
					popMenu.Top = win.Top + 70;
					popMenu.Topmost = true;
					popMenu.Show();
				}
			} catch {

			}
		}

		private void sbAdd_MouseEnter(object sender, MouseEventArgs e) {
			try {
				SolidColorBrush brush = new SolidColorBrush();
				// Fades the button background from a translucent light grey to light blue in 0.1
				// s; MouseLeave runs the reverse.
				ColorAnimation colorAni = new ColorAnimation(Color.FromArgb(100, 247, 247, 247), Colors.LightBlue, new Duration(TimeSpan.FromSeconds(0.1)));
				brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAni);
				sbAdd.Background = brush;
			} catch {

			}
		}

		private void sbAdd_MouseLeave(object sender, MouseEventArgs e) {
			try {
				SolidColorBrush brush = new SolidColorBrush();
				ColorAnimation colorAni = new ColorAnimation(Colors.LightBlue, Color.FromArgb(100, 247, 247, 247), new Duration(TimeSpan.FromSeconds(0.1)));
				brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAni);
				sbAdd.Background = brush;
			} catch {

			}
		}
		#endregion
	}
}

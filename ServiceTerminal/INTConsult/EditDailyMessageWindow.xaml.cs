/*
 * Provides a dialog that adds or edits a short phrase made of a tag and a content text. The
 * constructor sets the mode and the phrase to edit, and Window_Loaded copies that phrase into the
 * two text boxes. On submit, the input is checked and copied into the phrase, which is then sent
 * to the add or edit business call along with this window. ShowAddResult and ShowEditResult run
 * the matching callback and close the window on success, or show the error message otherwise.
 */
using System;
using RALTEVEX.Busi.Manager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALTEVEX.Tools;
using RALTEVEX.Domain;
using BusinessModule;
using RALTEVEX.IocFactory;
using static BusinessModule.WebService.INTConsultWebService;
namespace WorkStation.UI.INTConsult
{
	/// <summary> 
	/// EditDailyMessageWindow
	/// </summary>
	public partial class EditDailyMessageWindow : System.Windows.Window
	{
        public Action<DailyMessageVo> AddedAction;
        public Action<DailyMessageVo> EditedAction;
        /// <summary>
        /// Submmit_Click treats any value other than 0 as edit, but Window_Loaded changes the title
        /// only for 1, so type 2 edits under the add title.
        /// </summary>
        int type = 0;//0、add 1、edit
        DailyMessageVo msg;
        /// <summary>
        /// In add mode msg may stay null until submit creates it.
        /// </summary>
        public EditDailyMessageWindow( int type = 0,DailyMessageVo msg = null)
        {
            this.InitializeComponent();
            this.msg = msg;
            this.type = type;
        }

        #region funcs
        /// <summary>
        /// Shows a 1.5-second notice for the first empty field and stops there, so a missing tag is
        /// reported before a missing content.
        /// </summary>
        bool CheckInput()
        {
            if (BriefTag.Text.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入短语标签", 1.5);
                return false;
            }
            if (BriefWord.Text.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入短语内容", 1.5);
                return false;
            }
            return true;
        }

        public void ShowAddResult(bool result,Exception error)
        {
            if (result)
            {
                // Passes the same msg instance that Submmit_Click filled in, so subscribers see
                // the account, tag and content just sent.
                AddedAction?.Invoke(msg);
                Close();
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
        }

        public void ShowEditResult(bool result, Exception error)
        {
            if (result)
            {
                EditedAction?.Invoke(msg);
                this.Close();
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
        }
        #endregion

        #region events
        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckInput())
                {
                    return;
                }
                if (msg == null)
                {
                    // In edit mode no new object is made; the tag, content and account are written
                    // onto the phrase given to the constructor.
                    msg = new DailyMessageVo();
                }
                msg.account = DoctorDmn.Instance.account;
                msg.tag = BriefTag.Text.Trim();
                msg.briefWord = BriefWord.Text.Trim();
                if (type == 0)
                {
                    // Passes this window as the second argument to the business call.
                    Business.GetInstance().INTAddDailyMessages(msg, this);
                }
                else
                {
                    Business.GetInstance().INTEditDailyMessages(msg, this);
                }


            }
            catch
            {
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove is called only while the left button is down; the window can be
                    // dragged by any point that raises MouseDown.
                    this.DragMove();
                }
            }
            catch
            {
            }
        }


        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (type == 1)
            {
                Title.Content = "修改常用短语";
            }
            // When msg is null both boxes start empty, as in add mode.
            this.BriefTag.Text = msg?.tag;
            this.BriefWord.Text= msg?.briefWord;
        }
    }
}

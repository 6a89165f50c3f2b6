/*
 * Shows one user tag with a delete button. Deleting asks for confirmation, raises ItemDeletedEvent
 * for the owner to carry out the deletion, and disables the button until the owner reports back
 * through ShowTagResult. A successful result collapses the item; a failure shows the error and
 * enables the button again. btnDelSign_Click switches the delete button between shown and hidden
 * and reports the new state through ItemVisibleEvent.
 */
namespace WorkStation.UI.User
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class SignItem : UserControl, IComponentConnector
    {
        private string sign = "";

        internal Label Sign;
        internal Button btnDelete;
       
        private bool _contentLoaded;

        public event EventHandler ItemDeletedEvent;

        public event EventHandler<ItmeContentArgs> ItemVisibleEvent;

        public SignItem(string sign)
        {
            this.InitializeComponent();
            this.sign = sign;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {           
            this.Sign.Content = this.sign;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // When the user declines, nothing changes. When the user confirms, the button stays
            // disabled even with no subscriber, because it is re-enabled only by ShowTagResult.
            if (Controler.GetInstance().ShowChoice("您确定要删除此标签？"))
            {
                if (this.ItemDeletedEvent != null)
                {
                    this.ItemDeletedEvent(this, null);
                }

                this.btnDelete.IsEnabled = false;
            }
            
        }

        /// <summary>
        /// ItemVisibleEvent is raised without a null check, so a handler must be attached before
        /// this runs. The status is 1 when the button has just been hidden and 0 when it has just
        /// been shown.
        /// </summary>
        public void btnDelSign_Click(object sender, EventArgs e)
        {
            ItmeContentArgs itmeContentArgs = new ItmeContentArgs();
            if (this.btnDelete.Visibility == Visibility.Visible)
            {
                this.btnDelete.Visibility = Visibility.Hidden;
                itmeContentArgs.status = 1;
                this.ItemVisibleEvent(this, itmeContentArgs);
                return;
            }
            this.btnDelete.Visibility = Visibility.Visible;
            itmeContentArgs.status = 0;
            this.ItemVisibleEvent(this, itmeContentArgs);
        }

        public void ShowTagResult(bool result, Exception error)
        {
            // On failure, error is read for its message, so a failure must come with an exception.
            if (!result)
            {
                Controler.GetInstance().ShowError("删除用户标签失败," + error.Message, 1.5);
                this.btnDelete.IsEnabled = true;
                return;
            }

            // The item collapses itself on success, and the tag stays in its parent panel.
            this.Visibility = Visibility.Collapsed;
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/ServiceTerminal;component/ui/user/signitem.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((SignItem)target).Loaded += new RoutedEventHandler(this.UserControl_Loaded);
                    return;
                case 2:
                    this.Sign = (Label)target;
                    return;
                case 3:
                    this.btnDelete = (Button)target;
                    this.btnDelete.Click += new RoutedEventHandler(this.btnDelete_Click);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}

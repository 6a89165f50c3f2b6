/*
 * Adds editable usage and quantity to a DrugItem, with an edit, save and cancel cycle. Usage and
 * DrugNumber read and write the base Dosage and Number and raise their own change notifications.
 * AlterCommand backs both up and enters edit mode, SaveCommand keeps the edits, and CancleCommand
 * restores the backups.
 */
using GalaSoft.MvvmLight.Command;
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using RALTEVEX.Log;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class YaoFangDrugItem : DrugItem
    {
        /// <summary>
        /// 药品ID
        /// </summary>
        public long DrugId { get; set; }
        public string barcode { set; get; }
        public string InstructUrl { set; get; }
        /// <summary>
        /// 用法用量
        /// </summary>
        public string Usage
        {
            get { return base.Dosage; }
            set
            {
                base.Dosage = value;
                base.RaisePropertyChangedEvent(this, new PropertyChangedEventArgs("Usage"));
            }
        }
        // 这个字段是页面显示用的
        private bool isRevisablity = false;
        public bool IsRevisablity
        {
            get { return isRevisablity; }
            set
            {
                isRevisablity = value;
                base.RaisePropertyChangedEvent(this, new PropertyChangedEventArgs("IsRevisablity"));
            }
        }
        public double DrugNumber
        {
            get { return base.Number; }
            set
            {
                // Clamps the quantity to 1..9999, so 0.5 stores 1 and 12000 stores 9999.
                if (value < 1)
                    base.Number = 1;
                else if (value > 9999)
                    base.Number = 9999;
                else
                    base.Number = value;

                base.RaisePropertyChangedEvent(this, new PropertyChangedEventArgs("DrugNumber"));
            }
        }
        public RelayCommand AlterCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancleCommand { get; private set; }
        /// <summary>
        /// Backups taken by OnAlter. The number is held as int, so 2.5 is restored as 2. Before any
        /// OnAlter they hold 0 and null, so cancelling then sets DrugNumber to 1 through the clamp
        /// and Usage to null.
        /// </summary>
        private int numberBackup;
        private string usageBackup;
        public YaoFangDrugItem()
        {
            this.AlterCommand = new RelayCommand(OnAlter, false);
            this.SaveCommand = new RelayCommand(OnSave, false);
            this.CancleCommand = new RelayCommand(OnCancle, false);
        }
        private void OnAlter()
        {
            numberBackup = (int)this.DrugNumber; 
            usageBackup = this.Usage;
            this.IsRevisablity = true;
        }
        private void OnSave()
        {
            // Reassigns through the setters, so the clamp is applied again and bound views get
            // fresh notifications.
            this.DrugNumber = this.DrugNumber;
            this.Usage = this.Usage;
            this.IsRevisablity = false;
        }
        private void OnCancle()
        {
            this.DrugNumber = numberBackup;
            this.Usage = usageBackup;
            this.IsRevisablity = false;
        }
    }
}

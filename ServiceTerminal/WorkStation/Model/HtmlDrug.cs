/*
 * Holds one drug entry for display. Setting the generic name, trade name or specification notifies
 * bound views, while frequency, usage, dosage and their units are plain properties that give no
 * notification.
 */
using GalaSoft.MvvmLight;

namespace WorkStation.Model
{
    public class HtmlDrug : ObservableObject
    {
        private string drugName;//药品通用名
        /// <summary>
        /// 药品通用名
        /// </summary>
        public string DrugName
        {
            get { return drugName; }
            // Stores the value first, then raises the change notification so bindings read the new
            // value.
            set { drugName = value; RaisePropertyChanged(() => DrugName); }
        }

        private string tradeName;//药品商品名
        /// <summary>
        /// 药品商品名
        /// </summary>
        public string TradeName
        {
            get { return tradeName; }
            set { tradeName = value; RaisePropertyChanged(() => TradeName); }
        }

        private string specification;//药品规格信息
        /// <summary>
        /// 药品规格信息
        /// </summary>
        public string Specification
        {
            get { return specification; }
            set { specification = value; RaisePropertyChanged(() => Specification); }
        }

        /// <summary>
        /// These auto-properties raise no change notification, so a bound view does not see values
        /// changed after it has read them.
        /// </summary>
        public string frequency { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string freUnit { get; set; }
        public string usage { get; set; }
        /// <summary>
        /// 剂量
        /// </summary>
        public string dosage { get; set; }
        /// <summary>
        /// 剂量单位
        /// </summary>
        public string dosUnit { get; set; }
    }
}

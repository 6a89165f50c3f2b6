/*
 * Bindable item pairing a serial number with a URL. Each setter stores its value and raises a
 * change notification, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class CertificateItem: ObservableObject
    {
        private int serialNumber;
        public int SerialNumber{
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
                RaisePropertyChanged(() => SerialNumber);
            }
        }
        private string url;
        public string Url{
            get
            {
                return url;
            }
            set
            {
                url = value;
                RaisePropertyChanged(() => Url);
            }
        }
    }
}

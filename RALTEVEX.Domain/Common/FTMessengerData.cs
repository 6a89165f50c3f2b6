/*
 * Pairs an int type tag, ftDataType, with an untyped object payload, ftData.
 */
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.Domain.Common
{
    public class FTMessengerData : object
    {
        public int ftDataType { set; get; }
        public object ftData { set; get; }
    }
}

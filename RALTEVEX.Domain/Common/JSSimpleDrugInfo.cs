/*
 * Data contract for one drug summary. It holds the drug and chain ids, separate on-sale ids at
 * chain and store level, the Chinese name, maker, approval number, spec, picture, amount and unit.
 * It also has int fields such as otc, drugType, isHighSale, isRcmd and controllpinType. drugAmt is
 * a double and drugNum an int, and every member is marked [DataMember].
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class JSSimpleDrugInfo
    {
        [DataMember]
        public Int64 id { get; set; }
        [DataMember]
        public Int64 chainId { get; set; }
        [DataMember]
        public string cnName { get; set; }
        [DataMember]
        public int otc { get; set; }
        [DataMember]
        public string drugCompay { get; set; }
        [DataMember]
        public int drugNum { get; set; }
        [DataMember]
        public string apprNumber { get; set; }
        [DataMember]
        public string spec { get; set; }

        [DataMember]        
        public string drugPic { get; set; }
        [DataMember]
        public double drugAmt { get; set; }
        [DataMember]
        public string drugUnit { get; set; }
        [DataMember]
        public Int64 chainOnsellDrugId { get; set; }
        [DataMember]
        public Int64 storeOnsellDrugId { get; set; }

        [DataMember]
        public int drugType { get; set; }

        [DataMember]
        public int storeType { get; set; }

        [DataMember]
        public int payType { get; set; }

        [DataMember]
        public string dosage { get; set; }

        [DataMember]
        public int isHighSale { get; set; }
        [DataMember]
        public int isRcmd { get; set; }

        [DataMember]
        public int controllpinType { get; set; }
    }
}

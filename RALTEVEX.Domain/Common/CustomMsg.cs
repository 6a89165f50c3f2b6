/*
 * Data contract carrying chain and store ids, a drug type, a result code and a WxDrug list, plus
 * customer fields that live only in memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class CustomMsg
    {


        [DataMember]
        public long ChainId { get; set; }

        [DataMember]
        public long StoreId { get; set; }

        /// <summary>
        /// CustName, Sex, Age and Weight lack [DataMember], so the data-contract serializer skips
        /// them.
        /// </summary>
        public String CustName { get; set; }
        public String Sex { get; set; }
        public String Age { get; set; }
        public double Weight { get; set; }

        [DataMember(IsRequired=false)]
        public int DrugType { get; set; }

        [DataMember]
        public List<WxDrug> Drugs
        {
            // Deserialization skips field initializers, and a caller can assign null, so this lazy
            // creation keeps callers from ever reading a null list.
            get
            {
                if(drugs==null)
                {
                    drugs = new List<WxDrug>();
                }
                return drugs;
            }
            set { drugs = value; }
        }

        /// <summary>
        /// 0可以接单
        /// 1已在其他表开方
        /// </summary>
        [DataMember(IsRequired = false)]
        public int code { get; set; }

        List<WxDrug> drugs = new List<WxDrug>();

    }
}

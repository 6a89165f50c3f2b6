/*
 * Data contract that bundles a Store, customer details, symptom and remark text, a prescription
 * type and an array of DrugInfo into one serializable object.
 */
using System;
using RALTEVEX.Domain.WebService;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class DrugRecommandCach
    {
        /// <summary>
        /// 药店对象
        /// </summary>
        [DataMember]
        public Store store { get; set; }


       //医生备注内容
        [DataMember]
        public String remark { get; set; }

        //过敏史
        [DataMember]
        public String guoms { get; set; }

        //处方类型
        [DataMember]
        public int presType { get; set; }

        [DataMember]
        public String custName { get; set; }

        [DataMember]
        public String custSex { get; set; }

        /// <summary>
        /// custAge is a string while monthAge is an int, and this class does not keep the two in
        /// step.
        /// </summary>
        [DataMember]
        public String custAge { get; set; }

        [DataMember]
        public int monthAge { get; set; }

        [DataMember]
        public double weight { get; set; }

        [DataMember]
        public String custPhone { get; set; }



        [DataMember]
        public int isOwner { get; set; }

        [DataMember]
        public String syptmFlag { get; set; }

        [DataMember]
        public String symptom { get; set; }
               

        /// <summary>
        /// Each DrugInfo is written through its own data members, so compositionArray and oldDosage
        /// are lost when this object is serialized and read back. drugs stays null when absent.
        /// </summary>
        [DataMember]
        public DrugInfo[] drugs { get; set; }

        [DataMember]
        public String busiDate { get; set; }

        [DataMember]
        public String drugQueryType { get; set; }

    }
}

/*
 * Data-contract shapes for the ELeMe exchange. There is a request that carries only an account, a
 * business-info response with patient, drug and chat-message lists, and a save request that wraps
 * an account and an ELeMePresInfo body listing ELeMeSaveDrugInfo lines. Patient, user and partner
 * ids are strings throughout. The response and the save body use the same names for icd,
 * doctorName, openPrescriptionId, userId and partnerId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Each yes/no style condition is an int, and most have a matching message string for details.
    /// Age and weight are strings, not numbers.
    /// </summary>
    [DataContract]
    public class ELeMePatientInfo
    {
        [DataMember]
        public string patientName { get; set; }
        [DataMember]
        public int gender { get; set; }
        [DataMember]
        public string age { get; set; }
        [DataMember]
        public string weight { get; set; }
        [DataMember]
        public string patientId { get; set; }
        [DataMember]
        public int preExistingConditions { get; set; }
        [DataMember]
        public string preDiseaseMessage { get; set; }
        [DataMember]
        public int allergy { get; set; }
        [DataMember]
        public int familyConditions { get; set; }
        [DataMember]
        public int liverDysfunction { get; set; }
        [DataMember]
        public int renalDysfunction { get; set; }
        [DataMember]
        public string allergyMessage { get; set; }
        [DataMember]
        public string familyDiseaseMessage { get; set; }
        [DataMember]
        public int preparePregnant { get; set; }
        [DataMember]
        public string liverDiseaseMessage { get; set; }
        [DataMember]
        public string renalDiseaseMessage { get; set; }
    }

    /// <summary>
    /// One drug in the business-info response. rx is a bool and amount an int, while everyTimeUnit,
    /// everyTimeCount, frequency and times are all strings.
    /// </summary>
    [DataContract]
    public class ELeMeDrugInfo
    {
        [DataMember]
        public string imgURL { get; set; }
        [DataMember]
        public int amount { get; set; }
        [DataMember]
        public string unit { get; set; }
        [DataMember]
        public string specification { get; set; }
        [DataMember]
        public string genericName { get; set; }
        [DataMember]
        public bool rx { get; set; }
        [DataMember]
        public string usage { get; set; }
        [DataMember]
        public string everyTimeUnit { get; set; }
        [DataMember]
        public string everyTimeCount { get; set; }
        [DataMember]
        public string frequency { get; set; }
        [DataMember]
        public string times { get; set; }
        [DataMember]
        public string upcCode { get; set; }
        [DataMember]
        public string upcId { get; set; }
    }

    /// <summary>
    /// One chat message. gmtCreated is kept as a string and is not parsed here.
    /// </summary>
    [DataContract]
    public class ELeMeMessageInfo
    {
        [DataMember]
        public string content { get; set; }
        [DataMember]
        public string sid { get; set; }
        [DataMember]
        public string msgType { get; set; }
        [DataMember]
        public string senderType { get; set; }
        [DataMember]
        public string gmtCreated { get; set; }
        [DataMember]
        public string mid { get; set; }
    }

    /// <summary>
    /// Business info: patient, drugs, messages, doctor name and icd, followed by the prescription,
    /// user, shop, wid and partner ids.
    /// </summary>
    [DataContract]
    public class ELeMeGetBusiInfoRsp
    {
        [DataMember]
        public ELeMePatientInfo patientInfo { get; set; }
        [DataMember]
        public List<ELeMeDrugInfo> drugInfos { get; set; }
        [DataMember]
        public List<ELeMeMessageInfo> messageInfos { get; set; }
        [DataMember]
        public string doctorName { get; set; }
        [DataMember]
        public string icd { get; set; }

        /*新增字段*/
        [DataMember]
        public string openPrescriptionId { get; set; }
        [DataMember]
        public string userId { get; set; }
        [DataMember]
        public string shopId { get; set; }
        [DataMember]
        public string shopName { get; set; }
        [DataMember]
        public string wid { get; set; }
        [DataMember]
        public string partnerId { get; set; }
    }

    /// <summary>
    /// One drug line in a saved prescription. drugUpc is an Int64 and upcCode a string, and both
    /// are carried side by side.
    /// </summary>
    [DataContract]
    public class ELeMeSaveDrugInfo
    {
        [DataMember]
        public Int64 drugUpc { set; get; }
        [DataMember]
        public string drugName { set; get; }
        [DataMember]
        public string specification { set; get; }
        [DataMember]
        public string drugUnit { set; get; }
        //数量
        [DataMember]
        public int total { set; get; }
        [DataMember]
        public string imgURL { set; get; }
        [DataMember]
        public string upcCode { set; get; }
    }

    /// <summary>
    /// Prescription body. patientGender is an int and patientBirthday a string, refuseReason holds
    /// refusal text, and drugParams lists the drugs.
    /// </summary>
    public class ELeMePresInfo
    {
        [DataMember]
        public string userId { set; get; }
        [DataMember]
        public string patientId { set; get; }
        [DataMember]
        public string patientName { set; get; }
        [DataMember]
        public int patientGender { set; get; }
        [DataMember]
        public string patientBirthday { set; get; }
        [DataMember]
        public string icd { set; get; }
        [DataMember]
        public string doctorName { set; get; }
        [DataMember]
        public List<ELeMeSaveDrugInfo> drugParams { set; get; }
        [DataMember]
        public string openPrescriptionId { set; get; }
        [DataMember]
        public string refuseReason { set; get; }
        [DataMember]
        public string partnerId { set; get; }
    }
    
    /// <summary>
    /// Wraps the prescription body together with the account it is sent under.
    /// </summary>
    [DataContract]
    public class ELeMeSavePresReq
    {
        [DataMember]
        public string account { set; get; }
        [DataMember]
        public ELeMePresInfo body { set; get; }
    }

    /// <summary>
    /// Request whose only member is the account string.
    /// </summary>
    [DataContract]
    public class ELeMeGetBusiInfoReq
    {
        [DataMember]
        public string account { set; get; }
    }

}

/*
 * Holds the request shapes accepted by web service calls, as flat classes whose members the
 * System.Runtime.Serialization data contract serializers read and write. No DataMember sets a
 * Name, so each property or field name is also its key on the wire. Nesting happens only through
 * lists: the two upload classes carry drug line items, and DTP_DrugDetail extends DrugDetail.
 * DrugDetail.Copyto and EndBusinessParam.SetConfirmed are the only methods; every other member is
 * a plain value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// A member missing from the message keeps its default, so busiId arrives as 0, confirmed as 0
    /// and strings as null. Renaming a property, even only its case, changes the key clients must
    /// send.
    /// </summary>
    [DataContract]
    public class EndBusinessParam
    {
        /// <summary>
        /// tokenId is carried as plain text in almost every class here; nothing in these classes
        /// checks it, so a message without one yields null.
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        
        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        public string longitude { set; get; }
        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        public string latitude { set; get; }

        [DataMember]
        public string custAddr { set; get; }
        [DataMember]
        public string syptmFlag { set; get; }
        /// <summary>
        /// The key here is spelled sympton, while BusiSymptonParam and both upload classes use
        /// symptom. Because keys follow property names, the two spellings are separate wire fields.
        /// </summary>
        [DataMember]
        public string sympton { set; get; }
        [DataMember]
        public int consultType { set; get; }
        [DataMember]
        public string sfz { set; get; }
        /// <summary>
        /// 1已确认,0未确认
        /// </summary>
        [DataMember]
        public int confirmed { set; get; }
        /// <summary>
        /// Maps a bool onto the 1/0 convention of confirmed, e.g. SetConfirmed(false) stores 0.
        /// Values assigned straight to confirmed bypass this method and are not limited to 0 or 1.
        /// </summary>
        public void SetConfirmed(bool bValue)
        {
            if (bValue)
            {
                confirmed = 1;
            }
            else
            {
                confirmed = 0;
            }
        }
    }
    /// <summary>
    /// Shares tokenId, busiId, sfz and confirmed with EndBusinessParam but has no SetConfirmed, so
    /// confirmed is set directly as an int. It adds type and sfzUrl and drops the location and
    /// symptom fields.
    /// </summary>
    [DataContract]
    public class PcEndBusinessParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public int type { set; get; }
        [DataMember]
        public string sfz { set; get; }
        [DataMember]
        public string sfzUrl { set; get; }
        /// <summary>
        /// 1已确认,0未确认
        /// </summary>
        [DataMember]
        public int confirmed { set; get; }
    }
    /// <summary>
    /// Carries appUserId as a string and userId as a long side by side; nothing here relates the
    /// two or requires either one.
    /// </summary>
    [DataContract]
    public class PhoneUserParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string appUserId { set; get; }
        [DataMember]
        public long userId { set; get; }
        /// <summary>
        /// page and rows default to 0 when absent, and no minimum is enforced here, so zero or
        /// negative values pass through unchanged.
        /// </summary>
        [DataMember]
        public int page { set; get; }
        [DataMember]
        public int rows { set; get; }
        [DataMember]
        public int type { set; get; }
        [DataMember]
        public string phoneNum { set; get; }
        [DataMember]
        public string contractCode { set; get; }
    }
    [DataContract]
    public class MyFansParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public int page { set; get; }
        [DataMember]
        public int rows { set; get; }
    }
    /// <summary>
    /// storeId is a string in this class but a long in the upload, third-party and region classes,
    /// so the same id travels as a different type for this call.
    /// </summary>
    [DataContract]
    public class PcStoreParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string storeId { set; get; }
        [DataMember]
        public int type { set; get; }
    }

    /// <summary>
    /// Coordinates are strings here, as in EndBusinessParam, whereas NearHosParam takes them as
    /// doubles.
    /// </summary>
    [DataContract]
    public class NearByStoreParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string userId { set; get; }
        [DataMember]
        public string longitude { set; get; }
        [DataMember]
        public string latitude { set; get; }
    }
    /// <summary>
    /// Groups three parts in one message: business and store ids, the customer's details and
    /// symptoms, and the drug list. The meaning of drugQueryType's integer values is not defined
    /// here.
    /// </summary>
    [DataContract]
    public class UploadRecommandParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId{ set; get; }
        [DataMember]
        public long storeId { set; get; }
        [DataMember]
        public string storeName { set; get; }
        [DataMember]
        public string remark { set; get; }
        [DataMember]
        public string guoms { set; get; }

        [DataMember]
        public int presType { set; get; }
        [DataMember]
        public string custName { set; get; }
        [DataMember]
        public string custSex { set; get; }
        [DataMember]
        public string custAge { set; get; }
        [DataMember]
        public int monthAge { set; get; }
        [DataMember]
        public double weight { set; get; }
        [DataMember]
        public string custPhone { set; get; }
        [DataMember]
        public int isOwner { set; get; }

        [DataMember]
        public string syptmFlag { set; get; }
        [DataMember]
        public string symptom { set; get; }

        [DataMember]
        public int drugQueryType { set; get; }

        /// <summary>
        /// An omitted list deserializes as null, not as an empty list, so readers must handle both.
        /// </summary>
        [DataMember]
        public List<DrugDetail> drugs { set; get; }
    }

    /// <summary>
    /// Unlike the upload classes, drugs holds bare long values rather than DrugDetail entries, so
    /// no quantity or dosage travels with them.
    /// </summary>
    [DataContract]
    public class DrugInfoForThirdParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long chainId { set; get; }
        [DataMember]
        public long storeId { set; get; }
        [DataMember]
        public int saleFlag { set; get; }
        [DataMember]
        public int drugQueryType { set; get; }

        [DataMember]
        public List<long> drugs { set; get; }
    }
    /// <summary>
    /// Carries both a numeric busiId and a string orderId alongside chain and store ids; no rule
    /// here requires one or the other.
    /// </summary>
    [DataContract]
    public class ThirdBusinessParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string orderId { set; get; }
        [DataMember]
        public long chainId { set; get; }
        [DataMember]
        public long storeId { set; get; }
        [DataMember]
        public string source { set; get; }
    }

    /// <summary>
    /// A single drug line item: drugId with separate chain-level and store-level sell ids, a count,
    /// and text fields such as dosage, spec and batch.
    /// </summary>
    [DataContract]
    public class DrugDetail
    {
        [DataMember]
        public long drugId { set; get; }

        [DataMember]
        public long chainSellId { set; get; }
        [DataMember]
        public long storeSellId { set; get; }
        [DataMember]
        public int drugNum { set; get; }
        [DataMember]
        public string dosage { set; get; }
        [DataMember]
        public int otc { set; get; }
        [DataMember]
        public string spec { set; get; }
        [DataMember]
        public string drugUnit { set; get; }
        [DataMember]
        public string batch { set; get; }
        /// <summary>
        /// Copies the nine base members onto other one by one. When T is DTP_DrugDetail, drugName,
        /// drugCompay, apprNumber, drugPic and price are left untouched, so they keep whatever
        /// other already held. other is never reassigned, so the caller's variable still refers to
        /// the same object afterward. A null other throws NullReferenceException at the first
        /// assignment. Strings are immutable, so the shared references do not tie later edits on
        /// one object to the other.
        /// </summary>
        public void Copyto<T>(ref T other)
            where T : DrugDetail
        {
            other.drugId = drugId;
            other.chainSellId = chainSellId;
            other.storeSellId = storeSellId;
            other.drugNum = drugNum;
            other.dosage = dosage;
            other.otc = otc;
            other.spec = spec;
            other.drugUnit = drugUnit;
            other.batch = batch;
        }
    }
    /// <summary>
    /// Inherits all nine DrugDetail members and adds five descriptive ones. The data contract
    /// serializer writes the base class's members before the derived ones, each level in
    /// alphabetical order unless Order is set.
    /// </summary>
    [DataContract]
    public class DTP_DrugDetail:DrugDetail
    {
        [DataMember]
        public string drugName { set; get; }
        [DataMember]
        public string drugCompay { set; get; }
        [DataMember]
        public string apprNumber { set; get; }
        [DataMember]
        public string drugPic { set; get; }
        [DataMember]
        public double price { set; get; }
    }
    /// <summary>
    /// Mirrors UploadRecommandParam field for field, except that it has no drugQueryType and its
    /// drugs list holds DTP_DrugDetail items. Changing a shared field in one class does not change
    /// the other.
    /// </summary>
    [DataContract]
    public class UploadRecommandParam_DTP
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public long storeId { set; get; }
        [DataMember]
        public string storeName { set; get; }
        [DataMember]
        public string remark { set; get; }
        [DataMember]
        public string guoms { set; get; }

        [DataMember]
        public int presType { set; get; }
        [DataMember]
        public string custName { set; get; }
        [DataMember]
        public string custSex { set; get; }
        [DataMember]
        public string custAge { set; get; }
        [DataMember]
        public int monthAge { set; get; }
        [DataMember]
        public double weight { set; get; }
        [DataMember]
        public string custPhone { set; get; }
        [DataMember]
        public int isOwner { set; get; }

        [DataMember]
        public string syptmFlag { set; get; }
        [DataMember]
        public string symptom { set; get; }
        [DataMember]
        public List<DTP_DrugDetail> drugs { set; get; }
    }

    [DataContract]
    public class HeartParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public int type { set; get; }
    }
    /// <summary>
    /// list holds strings and is null, not empty, when omitted.
    /// </summary>
    [DataContract]
    public class PictureParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public List<string> list { set; get; }
    }

    /// <summary>
    /// Identifies one file by fileId within a business, with an integer type whose values are not
    /// defined here.
    /// </summary>
    [DataContract]
    public class AVParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string fileId { set; get; }
        [DataMember]
        public int type { set; get; }
    }

    /// <summary>
    /// startTime and endTime are free strings; no format or ordering between them is enforced here.
    /// busiType is an int here but a string in EvalParam.
    /// </summary>
    [DataContract]
    public class HistoryBusiParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string pharAcct { set; get; }
        [DataMember]
        public string startTime { set; get; }
        [DataMember]
        public string endTime { set; get; }
        [DataMember]
        public int busiType { set; get; }
        [DataMember]
        public int page { set; get; }
        [DataMember]
        public int rows { set; get; }
        [DataMember]
        public int presType { set; get; }
        [DataMember]
        public int deductType { set; get; }
    }
    /// <summary>
    /// types is a single string, unlike the integer type fields elsewhere; any encoding of several
    /// values inside it is not defined here.
    /// </summary>
    [DataContract]
    public class SignBusiParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string types { set; get; }
        [DataMember]
        public int page { set; get; }
        [DataMember]
        public int rows { set; get; }
    }
    [DataContract]
    public class BusiDrugsParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string code { set; get; }
    }
    /// <summary>
    /// busiType, rvQuality and serviceType are all strings, so numeric-looking values must be sent
    /// quoted for this call.
    /// </summary>
    [DataContract]
    public class EvalParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string busiType { set; get; }
        [DataMember]
        public string rvQuality { set; get; }
        [DataMember]
        public string serviceType { set; get; }
    }
    /// <summary>
    /// Four long counters and an int duration are carried per business; their units are not stated
    /// in this code.
    /// </summary>
    [DataContract]
    public class AVDebugParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public long pharRecordRecv { set; get; }
        [DataMember]
        public long pharRecordSend { set; get; }
        [DataMember]
        public long pharVideoRecv { set; get; }
        [DataMember]
        public long pharVideoSend { set; get; }
        [DataMember]
        public int pharBusiDuration { set; get; }
    }
    /// <summary>
    /// Sends reply text for one business by busiId; BusiAdviceParam has the same shape for advice
    /// text.
    /// </summary>
    [DataContract]
    public class BusiReplyParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string pharmReply { set; get; }
    }
    [DataContract]
    public class BusiAdviceParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string pharmAdvice { set; get; }
    }
    /// <summary>
    /// Uses the symptom spelling together with syptmFlag and an added remark.
    /// </summary>
    [DataContract]
    public class BusiSymptonParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public string syptmFlag { set; get; }
        [DataMember]
        public string symptom { set; get; }
        [DataMember]
        public string remark { set; get; }
    }
    /// <summary>
    /// Repeats the customer fields of the upload classes, but the phone key here is phone rather
    /// than custPhone. It adds type and limitPass.
    /// </summary>
    [DataContract]
    public class PcBusiUserParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        
        [DataMember]
        public string custName { set; get; }
        [DataMember]
        public string custSex { set; get; }
        [DataMember]
        public string custAge { set; get; }
        [DataMember]
        public int monthAge { set; get; }
        [DataMember]
        public double weight { set; get; }
        [DataMember]
        public string phone { set; get; }
        [DataMember]
        public int isOwner { set; get; }
        [DataMember]
        public int type { set; get; }
        [DataMember]
        public int limitPass { set; get; }
    }
    /// <summary>
    /// Lacking [DataContract], this class is handled by the data contract serializer as a plain
    /// type whose public read/write members are all taken. The same holds for the other unmarked
    /// classes that follow.
    /// </summary>
    public class VersionParam
    {
        [DataMember]
        public int type { set; get; }
    }
    /// <summary>
    /// Carries both picPath and modifyPicPath for one picId, plus an integer status and a reason
    /// string.
    /// </summary>
    public class ValidPicParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public long picId { set; get; }
        [DataMember]
        public int status { set; get; }
        [DataMember]
        public string reason { set; get; }
        [DataMember]
        public string picPath { set; get; }
        [DataMember]
        public string modifyPicPath { set; get; }
        [DataMember]
        public string pharmAccount { set; get; }
    }
    /// <summary>
    /// appUserId is a long here but a string in PhoneUserParam, and type is a string here but an
    /// int in most other classes.
    /// </summary>
    public class HealthParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long appUserId { set; get; }
        [DataMember]
        public string time { set; get; }
        [DataMember]
        public string type { set; get; }
        [DataMember]
        public int rows { set; get; }
        [DataMember]
        public int page { set; get; }
    }
    /// <summary>
    /// Sends one measureId; CaseParam and ConsultRecordParam below follow the same pattern with a
    /// single long key each.
    /// </summary>
    public class MeasureParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long measureId { set; get; }
    }
    public class CaseParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long trtmtId { set; get; }
    }
    public class ConsultRecordParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long busiId { set; get; }
    }
    /// <summary>
    /// Attaches tagInfo text to a userId; UserRemarkParam adds an account and an isOpen integer to
    /// a similar remark.
    /// </summary>
    public class UserTagParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long userId { set; get; }
        [DataMember]
        public string tagInfo { set; get; }
    }
    public class UserRemarkParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public string account { set; get; }
        [DataMember]
        public long userId { set; get; }
        [DataMember]
        public string remark { set; get; }
        [DataMember]
        public int isOpen { set; get; }
    }
    public class HealthAssessParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long userId { set; get; }
        [DataMember]
        public int rows { set; get; }
        [DataMember]
        public int page { set; get; }
    }
    /// <summary>
    /// Holds both auditId and busiId, an integer status, and text fields bear and authPicUrl.
    /// </summary>
    public class ElectPresParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long auditId { set; get; }
        [DataMember]
        public long busiId { set; get; }
        [DataMember]
        public int status { set; get; }
        [DataMember]
        public string bear { set; get; }
        [DataMember]
        public string authPicUrl { set; get; }
    }
    /// <summary>
    /// The business key here is named mBusiId, so clients must send that key rather than busiId.
    /// </summary>
    public class OnlineElectPresParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long mBusiId { set; get; }
        [DataMember]
        public string auditAccount { set; get; }
        [DataMember]
        public string auditName { set; get; }
        [DataMember]
        public int status { set; get; }
        [DataMember]
        public string result { set; get; }
    }
    /// <summary>
    /// Uses public fields instead of properties; data contract members work on fields as well. The
    /// coordinates are doubles here, so they arrive as numbers rather than the strings
    /// NearByStoreParam takes.
    /// </summary>
    [DataContract]
    public class NearHosParam
    {
        [DataMember]
        public string tokenId;
        [DataMember]
        public double longitude;
        [DataMember]
        public double latitude;
    }
    /// <summary>
    /// Also uses public fields, with updateTime sent as a string.
    /// </summary>
    public class DiagnosisParam
    {
        [DataMember]
        public string tokenId;
        [DataMember]
        public string updateTime;
    }
    /// <summary>
    /// Carries only the token, for calls that need no other input.
    /// </summary>
    public class NoneParam
    {
        [DataMember]
        public string tokenId { set; get; }
    }
    [DataContract]
    public class GetRegionTipParam 
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long storeId { set; get;}
    }
    /// <summary>
    /// Can carry userId, signId and account together with paging. Any field left out arrives as 0
    /// or null, since nothing here marks one as required.
    /// </summary>
    [DataContract]
    public class UserDocVisitListParam 
    {
        [DataMember]
        public string tokenId { get; set; }
        [DataMember]
        public long userId { get; set; }
        [DataMember]
        public long signId { get; set; }
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public int page { get; set; }
        [DataMember]
        public int rows { get; set; }
    }
    /// <summary>
    /// Has no id, unlike EditDocVisitParam, which addresses an existing visit by id and repeats
    /// these fields with status and time strings added.
    /// </summary>
    [DataContract]
    public class AddDocVisitParam
    {
        [DataMember]
        public string tokenId { get; set; }
        [DataMember]
        public long userId { set; get; }

        [DataMember]
        public long contractId {  set; get; }
        [DataMember]
        public long signId {  set; get; }
        [DataMember]
        public string userName {  set; get; }
        [DataMember]
        public string userPhone {  set; get; }
        [DataMember]
        public string address {  set; get; }
        [DataMember]
        public string apotTime {  set; get; }
        [DataMember]
        public string remotion {  set; get; }
        [DataMember]
        public string checkItems {  set; get; }

    }
    /// <summary>
    /// Every field is deserialized whether it was sent or not, so an absent string reads as null
    /// and an absent int as 0. This class cannot tell an omitted value from one cleared on purpose.
    /// </summary>
    [DataContract]
    public class EditDocVisitParam
    {
        [DataMember]
        public string tokenId { get; set; }
        [DataMember]
        public long id {  set; get; }
        [DataMember]
        public string apotTime {  set; get; }
        [DataMember]
        public int status {  set; get; }
        [DataMember]
        public string finishTime { set; get; }
        [DataMember]
        public string cancelTime {  set; get; }
        [DataMember]
        public string cancelReason { set; get; }
        [DataMember]
        public string remotion {  set; get; }
        [DataMember]
        public string checkItems {  set; get; }
        [DataMember]
        public string userName {  set; get; }
        [DataMember]
        public string userPhone {  set; get; }
        [DataMember]
        public string address {  set; get; }
        [DataMember]
        public long contractId { set; get; }
        [DataMember]
        public long userId { set; get; }
        [DataMember]
        public long signId { set; get; }
    }
    /// <summary>
    /// Adds docAdvice to the visit picked by id.
    /// </summary>
    [DataContract]
    public class AddDocVisitAdviceParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long id { get; set; }
        [DataMember]
        public string docAdvice { get; set; }
    }
    /// <summary>
    /// Adds pharmReply to the visit picked by id, the same text key BusiReplyParam uses for
    /// businesses.
    /// </summary>
    [DataContract]
    public class DocVisitReplyEvalParam
    {
        [DataMember]
        public string tokenId { set; get; }
        [DataMember]
        public long id { set; get; }
        [DataMember]
        public string pharmReply { set; get; }
    }

}

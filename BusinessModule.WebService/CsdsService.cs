/*
 * Declares data contracts for drug composition and drug conflict replies, with DSSResult<T> as the
 * reply envelope that carries msg, resultCode and the payload. Drug is comparable by drugId, so a
 * list of Drug sorts by id with the default comparer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    /// <summary>
    /// 药品成分
    /// </summary>
    [DataContract]
    public class DrugComposition
    {
        [DataMember]
        public List<Drug> drugArrays { get; set; }
    }

    /// <summary>
    /// 药物冲突
    /// </summary>
    [DataContract]
    public class DSSResult<T>
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        [DataMember]
        public string msg { get; set; }
        /// <summary>
        /// 返回值 200=成功
        /// </summary>
        [DataMember]
        public string resultCode { get; set; }
        /// <summary>
        /// 结果集
        /// </summary>
        [DataMember]
        public T result { get; set; }

        /// <summary>
        /// This member has the same type T as result, and each is filled from its own member name,
        /// so which of the two is populated depends on the reply.
        /// </summary>
        [DataMember]
        public T resultObject { get; set; }
    }

    /// <summary>
    /// 药物成分
    /// </summary>
    [DataContract]
    public class Drug : IComparable
    {
        [DataMember]
        public Int64 drugId { get; set; }

        [DataMember]
        public string compositionList { get; set; }

        /// <summary>
        /// Orders by drugId. For another Drug the ids are compared directly; otherwise the argument
        /// goes to Int64.CompareTo(object), so a boxed long compares by value, null yields 1, and
        /// any other type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Drug other = obj as Drug;
            if (other != null)
            {
                return drugId.CompareTo(other.drugId);
            }
            return drugId.CompareTo(obj);
        }
    }

    /// <summary>
    /// 药物成分
    /// </summary>
    [DataContract]
    public class DrugConflict
    {
        [DataMember]
        public Int64 compositionId { get; set; }

        [DataMember]
        public string conflictArrays { get; set; }

        [DataMember]
        public string reaction { get; set; }
    }
}

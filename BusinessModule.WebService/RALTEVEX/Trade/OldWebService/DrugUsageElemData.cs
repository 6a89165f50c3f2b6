/*
 * Holds one drug's name, specification, trade name, frequency, usage and dosage as string
 * properties marked for serialization, with a method that copies every property into a new
 * instance.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Trade.OldWebService
{
    public class DrugUsageElemData
    {
        [DataMember]
        public string drugName { get; set; } = "";

        [DataMember]
        public string drugSpec { get; set; } = "";

        [DataMember]
        public string tradeName { get; set; } = "";

        [DataMember]
        public string frequency { get; set; } = "";

        [DataMember]
        public string freUnit { get; set; } = "";

        [DataMember]
        public string usage { get; set; } = "";

        [DataMember]
        public string dosage { get; set; } = "";

        [DataMember]
        public string dosUnit { get; set; } = "";

        /// <summary>
        /// Unlike the other properties it has no initializer, so it starts as null rather than an
        /// empty string.
        /// </summary>
        [DataMember]
        public string fullName { get; set; }

        /// <summary>
        /// Copies all nine properties one by one; since strings are immutable, setting a property
        /// on the copy never changes the original.
        /// </summary>
        public DrugUsageElemData Clone()
        {
            return new DrugUsageElemData
            {
                drugName = this.drugName,
                tradeName = this.tradeName,
                drugSpec = this.drugSpec,
                frequency = this.frequency,
                freUnit = this.freUnit,
                usage = this.usage,
                dosage = this.dosage,
                dosUnit = this.dosUnit,
                fullName = this.fullName
            };
        }
    }
}

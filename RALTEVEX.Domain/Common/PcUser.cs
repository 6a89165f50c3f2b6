/*
 * Plain user holder without data-contract attributes; sex defaults to the string "0", isOwner to
 * 1, and the other members to null or 0.
 */
namespace RALTEVEX.Domain.Common
{
    public class PcUser
    {
        public string userName { get; set; }
        public string sex { get; set; } = "0";
        public string age { get; set; }
        public int isOwner { get; set; } = 1;
        public int ageMonth { get; set; }
        public double weight { get; set; }
        public string phone { get; set; }
     }
}

/*
 * Untyped command response holding a sender and a result object.
 */
namespace RALTEVEX.Domain.Command
{
    public class SimpleRespone : ICommandRespone 
    {
        public object sender { get; set; }
        /// <summary>
        /// 响应结果
        /// </summary>
        public object data { get; set; }
    }
}

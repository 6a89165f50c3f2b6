/*
 * Untyped command request: sender, a data object and named parameters, with paras starting as an
 * empty dictionary.
 */
using System.Collections.Generic;

namespace RALTEVEX.Domain.Command
{
    public class SimpleRequest : ICommandRequest
    {
        public object sender = null;
        public object data = null;
        /// <summary>
        /// 输入参数
        /// </summary>
        public Dictionary<string, object> paras = new Dictionary<string,object>();
    }
}

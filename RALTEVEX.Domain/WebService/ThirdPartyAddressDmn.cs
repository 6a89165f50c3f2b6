/*
 * Process-wide holder for a string-to-string address dictionary, reached through the static
 * Instance property. Instance creates the object on first read under a static lock, and its setter
 * can replace it under the same lock. The dictionary itself has no lock, so callers must
 * coordinate concurrent writes.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace RALTEVEX.Domain.WebService
{
    public class ThirdPartyAddressDmn
    {

        private static object SyncRoot = new Object();
        private static ThirdPartyAddressDmn instance;
        private Dictionary<string, string> thirdPartyAddresses = new Dictionary<string, string>();

        public static ThirdPartyAddressDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null) Interlocked.CompareExchange(ref instance, new ThirdPartyAddressDmn(), null);
                }
                return instance;
            }
            // Assigning null makes the next read create a fresh instance with an empty dictionary.
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }
  
  /// <summary>
        /// 地址记录
        /// </summary>
        public Dictionary<string, string> ThirdPartyAddresses
        {
            get { return thirdPartyAddresses; }
            // The setter swaps the whole dictionary reference; code that still holds the old
            // dictionary keeps seeing the old entries.
            set { thirdPartyAddresses = value; }
        }

        public ThirdPartyAddressDmn()
        {
        }
    }
}

/*
 * Maps PC business type numbers to display names through a lazily created singleton indexer; the
 * table holds only type 9.
 */
using System.Collections.Generic;

namespace RALTEVEX.Domain.Command
{
    public class PCBusiTypeDic
    {
        
        static Dictionary<int, string> _dic;

        /// <summary>
        /// Runs once before the class is first used, so the table is filled before any lookup.
        /// </summary>
        static PCBusiTypeDic()
        {
            _dic = new Dictionary<int, string>();
            _dic.Add(9, "慢病管理(DTP)");

        }

        static PCBusiTypeDic instance;
        static object SyncRoot = new object();

        public static PCBusiTypeDic Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new PCBusiTypeDic();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 通过业务类型获取业务类型名称
        /// </summary>
        /// <param name="index">业务类型</param>
        /// <returns></returns>
        public string this[int index]
        {
            get
            {
                // An unknown type returns "" instead of throwing; index 3 gives "".
                if (!_dic.ContainsKey(index))
                {
                    return "";
                }
                return _dic[index];
            }
        }
    }
}

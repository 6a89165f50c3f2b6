/*
 * Holds, per module name, the instance entries that IocManager reads from its config files, and
 * turns a module and instance name pair into an object through InstanceFactory. Lookups return
 * null until IocManager.Init has registered the modules. The single shared instance is created on
 * first access.
 */
using System.Collections.Generic;
using RALTEVEX.Reflex;

namespace RALTEVEX.IocFactory
{
    public class BuildFactory
    {
        private static BuildFactory _Instance;
        public static BuildFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // If two threads race here, CompareExchange keeps only the first stored
                    // instance and the other new object is dropped.
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new BuildFactory(), null);
                }
                return _Instance;
            }
        }

        private Dictionary<string, Dictionary<string, InstanceInfo>> instanceInfoDic = new Dictionary<string, Dictionary<string, InstanceInfo>>();

        private BuildFactory() { }

        // 这个方法由IocManager类调用
        internal void AddInstanceInfoDic(string strName, Dictionary<string, InstanceInfo> dic)
        {
            // A module name that is already present keeps its first dictionary, and later
            // registrations under that name are ignored.
            if (!instanceInfoDic.ContainsKey(strName))
            {
                instanceInfoDic.Add(strName, dic);
            }
        }

        public object GetInstance(string moduleName, string instanceName, bool isNew = false)
        {
            Dictionary<string, InstanceInfo> dic = null;
            InstanceInfo info = null;

            if (instanceInfoDic.TryGetValue(moduleName, out dic))
            {
                if ((dic.TryGetValue(instanceName, out info)) && (info != null))
                {
                    // Null is returned when the module, the instance name or its entry is absent;
                    // isNew is passed straight through to InstanceFactory.
                    return InstanceFactory.Instance.CreateInstance(info.ClassFullName, info.FileName, info.AssembleName, isNew);
                }
            }
            return null;
        }
    }
}

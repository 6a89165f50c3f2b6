/*
 * Creates objects by class full name from an assembly. The assembly is found either as a file
 * under the application base directory or by assembly name. Objects can optionally be cached, one
 * per class name. All of CreateInstance runs under a single lock, so cache lookup, type resolution
 * and creation never interleave. A missing file, an assembly that fails to load with an
 * IOException, or an unknown type gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RALTEVEX.Utility;

namespace RALTEVEX.Reflex
{
    /// <summary>
    /// 按类全名从程序目录下的程序集文件创建实例; isNew为false时每个类只保留一个实例
    /// </summary>
    public class InstanceFactory
    {
        private static InstanceFactory _Instance;
        private InstanceFactory() { }
        public static InstanceFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new InstanceFactory(), null);
                }
                return _Instance;
            }
        }

        private readonly Dictionary<string, object> instanceDic = new Dictionary<string, object>();
        private readonly object lockObj = new object();

        /// <summary>
        /// 程序集文件或类找不到时返回null
        /// </summary>
        public object CreateInstance(string classFullName, string fileName, string assembleName, bool isNew)
        {
            lock (lockObj)
            {
                object obj;
                // The cache key is the class name alone, so a later call with a different fileName
                // or assembleName still gets the cached object.
                if (!isNew && instanceDic.TryGetValue(classFullName, out obj))
                {
                    return obj;
                }

                Type type = GetClassType(classFullName, fileName, assembleName);
                if (type == null)
                {
                    return null;
                }
                // The true argument allows a non-public parameterless constructor to be used.
                obj = Activator.CreateInstance(type, true);
                if (!isNew)
                {
                    // Only calls with isNew false fill the cache; calls with isNew true neither
                    // read it nor replace its entry.
                    instanceDic[classFullName] = obj;
                }
                return obj;
            }
        }

        private Type GetClassType(string classFullName, string fileName, string assembleName)
        {
            Assembly assembly;
            // The file is tried first. assembleName is used only when fileName is empty or no file
            // exists at that path.
            string filePath = AppDirectory.GetBaseDir(true) + fileName;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(filePath))
            {
                assembly = Assembly.LoadFrom(filePath);
            }
            else if (!string.IsNullOrEmpty(assembleName))
            {
                try
                {
                    assembly = Assembly.Load(assembleName);
                }
                catch (IOException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            return assembly.GetType(classFullName, false);
        }
    }
}

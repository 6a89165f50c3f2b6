/*
 * Reads the IoC configuration at startup: a root file lists modules, and each module's own file
 * lists instance entries, which are registered with BuildFactory under the module name. Entries
 * marked for start-up creation are then built at once through InstanceFactory. Init must run
 * before BuildFactory, ViewIocFactory or CommandIocFactory can return anything. An exception is
 * logged and stops any remaining modules from loading.
 */
using System;
using System.Collections.Generic;
using RALTEVEX.Utility;
using RALTEVEX.Reflex;
using RALTEVEX.Log;
using System.Xml.Linq;

namespace RALTEVEX.IocFactory
{
    public class IocManager
    {
        private static IocManager _Instance;
        private IocManager() { }
        public static IocManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new IocManager(), null);
                }
                return _Instance;
            }
        }

        //xml相关 ,为了方便维护还是将IocFactoryCfg.xml放到文件夹Ioc下
        private string strIocFactoryFileName = "IocFactoryCfg.xml"; //配置IocFactory的文件名
        private string strModulePath = "";
        private string strIocFactoryPath = "Config\\Ioc\\";         //配置IocFactory的文件路径
        private string strFullIocFactoryPath = "";

        public void Init()
        {
            Log.PelveNo.Instance.WriteLog("IocManager int begin!", Log.PelveNoTypeEnum.None);

            try
            {
                ReadIocFactoryCfg();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " error: " + ex.ToString(), Log.PelveNoTypeEnum.None);
            }
        }

        private void ReadIocFactoryCfg()
        {
            string baseDir = AppDirectory.GetBaseDir(true);
            strFullIocFactoryPath = baseDir + strIocFactoryPath;
            string filePath = strFullIocFactoryPath + strIocFactoryFileName;
            XDocument xDoc = XmlDeal.GetXDocument(filePath);
            XElement rootElement = XmlDeal.GetXElement(xDoc, "IocFactory");

            // 模块文件路径
            strModulePath = rootElement.Attribute("moduleFilePath").Value.ToString();

            //获得module项并初始化相应Ioc配置
            foreach (XElement moduleElement in rootElement.Elements())
            {
                ModuleInfo moduleInfo = new ModuleInfo();
                Reflex.InstanceAnalyze.Instance.SetXmlInstance(moduleElement, moduleInfo);
                ReadIocModuleCfg(moduleInfo);
            }
        }

        private void ReadIocModuleCfg(ModuleInfo moduleInfo)
        {
            // Example: with moduleFilePath "Modules" and ConfigName "View.xml", the file read is
            // the base directory followed by Config\Ioc\Modules\View.xml.
            string filePath = strFullIocFactoryPath + strModulePath + "\\" + moduleInfo.ConfigName;

            XDocument xDoc = XmlDeal.GetXDocument(filePath);
            XElement rootElement = XmlDeal.GetXElement(xDoc, "IocNodes");

            // 获得module下每一个实体节点
            Dictionary<string, InstanceInfo> iocDic = new Dictionary<string, InstanceInfo>();
            foreach (XElement instanceElemnt in rootElement.Elements())
            {
                InstanceInfo instanceInfo = new InstanceInfo();
                Reflex.InstanceAnalyze.Instance.SetXmlInstance(instanceElemnt, instanceInfo);
                // Dictionary.Add throws on a repeated InstanceName, which stops this module before
                // it is registered and skips all later modules.
                iocDic.Add(instanceInfo.InstanceName, instanceInfo);
            }
            // Registration comes before start-up creation, so the module is already visible to
            // BuildFactory even if a creation below throws; a module name registered earlier keeps
            // its first entries.
            BuildFactory.Instance.AddInstanceInfoDic(moduleInfo.ModuleName, iocDic);
            Log.PelveNo.Instance.WriteLog(string.Format("IocManager readModule: {0} complete!", moduleInfo.ModuleName), Log.PelveNoTypeEnum.None);

            // 开始初始化项
            foreach (KeyValuePair<string, InstanceInfo> iocDic1 in iocDic)
            {
                InstanceInfo instance = iocDic1.Value;
                if (instance.StartInit == "true")
                {
                    // The returned object is not kept here, and isNew is true for these start-up
                    // creations.
                    InstanceFactory.Instance.CreateInstance(instance.ClassFullName, instance.FileName, instance.AssembleName, true);

                    Log.PelveNo.Instance.WriteLog(string.Format("IocManager Instance: {0} init complete, classname is {1}!", instance.InstanceName, instance.ClassFullName), Log.PelveNoTypeEnum.None);
                }
            }
        }
    }

    /// <summary>
    /// Name and config file of one module, filled from a child element of the root config file.
    /// </summary>
    public class ModuleInfo
    {
        private string moduleName;
        private string configName;
        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }
        public string ConfigName
        {
            get { return configName; }
            set { configName= value;}
        }
    }
}

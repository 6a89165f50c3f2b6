/*
 * Holds one instance entry read from a module config file. IocManager fills it through
 * SetXmlInstance and keys it by InstanceName, and ClassFullName, FileName and AssembleName are
 * passed to InstanceFactory when the object is built.
 */
namespace RALTEVEX.IocFactory
{
    class InstanceInfo
    {
        private string instanceName;
        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private string assembleName;
        public string AssembleName
        {
            get { return assembleName; }
            set { assembleName = value; }
        }

        private string interfaceName;
        public string Interface
        {
            get { return interfaceName; }
            set { interfaceName = value; }
        }

        private string classFullName;
        public string ClassFullName
        {
            get { return classFullName; }
            set { classFullName = value; }
        }

        /// <summary>
        /// Compared with the exact string "true" in IocManager, so other spellings such as "True"
        /// do not trigger creation at startup.
        /// </summary>
        private string startInit;
        public string StartInit
        {
            get { return startInit; }
            set { startInit = value; }
        }
    }
}

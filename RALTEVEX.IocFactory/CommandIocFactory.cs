/*
 * Looks up a command instance by trying OpCommandModule, DataCommandModule and then
 * CbCommandModule, returning the first non-null result or null if none has it; isNew defaults to
 * true here.
 */
using RALTEVEX.Reflex;

namespace RALTEVEX.IocFactory
{
    public static class CommandIocFactory
    {
        public static object GetInstance(string instanceName, bool isNew = true)
        {
            object obj = BuildFactory.Instance.GetInstance("OpCommandModule", instanceName, isNew);
            if (obj == null)
            {
                obj = BuildFactory.Instance.GetInstance("DataCommandModule", instanceName, isNew);
            }
            if(obj == null)
            {
                obj = BuildFactory.Instance.GetInstance("CbCommandModule", instanceName, isNew);
            }

            return obj;
        }
    }
}

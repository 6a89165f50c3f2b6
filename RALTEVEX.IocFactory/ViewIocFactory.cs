/*
 * Resolves an instance from the ViewModule registration in BuildFactory; isNew defaults to false.
 */
namespace RALTEVEX.IocFactory
{
    public static class ViewIocFactory
    {
        public static object GetInstance(string instanceName, bool isNew = false)
        {
            return BuildFactory.Instance.GetInstance("ViewModule", instanceName, isNew);
        }
    }
}

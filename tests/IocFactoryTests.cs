/*
 * Checks the IoC setup. After IocManager.Init, the view and command factories answer an
 * unregistered name with null. InstanceFactory builds a type from an assembly file by its full
 * name: a false last argument hands back one shared object on each call, and true builds a new
 * one.
 */
using RALTEVEX.IocFactory;
using RALTEVEX.Reflex;
using Xunit;

namespace RALTEVEX.Tests
{
    public class IocFactoryTests
    {
        [Fact]
        public void InitRegistersShippedModulesAndUnknownNameGivesNull()
        {
            IocManager.Instance.Init();
            Assert.Null(ViewIocFactory.GetInstance("NoSuchWindow"));
            Assert.Null(CommandIocFactory.GetInstance("NoSuchCommand"));
        }

        [Fact]
        public void InstanceFactoryCreatesFromAssemblyFileNewOrShared()
        {
            object shared1 = InstanceFactory.Instance.CreateInstance("RALTEVEX.IocFactory.ModuleInfo", "RALTEVEX.IocFactory.dll", "RALTEVEX.IocFactory", false);
            object shared2 = InstanceFactory.Instance.CreateInstance("RALTEVEX.IocFactory.ModuleInfo", "RALTEVEX.IocFactory.dll", "RALTEVEX.IocFactory", false);
            object fresh = InstanceFactory.Instance.CreateInstance("RALTEVEX.IocFactory.ModuleInfo", "RALTEVEX.IocFactory.dll", "RALTEVEX.IocFactory", true);
            Assert.IsType<ModuleInfo>(shared1);
            Assert.Same(shared1, shared2);
            Assert.NotSame(shared1, fresh);
            // A class name the loaded assembly does not contain gives null rather than an
            // exception.
            Assert.Null(InstanceFactory.Instance.CreateInstance("RALTEVEX.IocFactory.NoSuchClass", "RALTEVEX.IocFactory.dll", "RALTEVEX.IocFactory", true));
        }
    }
}

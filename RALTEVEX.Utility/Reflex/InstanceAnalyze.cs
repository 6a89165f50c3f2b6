/*
 * Copies configuration values from an XML element onto an object by reflection. Each attribute,
 * and each child element that has no children, is matched by local name to a public writable
 * instance property. Its trimmed text is converted with that property type's TypeConverter. Names
 * with no such property, and types that cannot convert from string, are skipped silently.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;

namespace RALTEVEX.Reflex
{
    /// <summary>
    /// 按配置节点给对象属性赋值: 节点的属性(attribute)和无子节点的子元素, 名字与对象的可由字符串转换的公有属性相同的才赋值
    /// </summary>
    public class InstanceAnalyze
    {
        private static InstanceAnalyze _Instance;
        private InstanceAnalyze() { }
        public static InstanceAnalyze Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // When two threads race, CompareExchange keeps whichever instance was stored
                    // first, and the other new object is dropped.
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new InstanceAnalyze(), null);
                }
                return _Instance;
            }
        }

        public void SetXmlInstance(XElement element, object obj)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                SetValue(obj, attribute.Name.LocalName, attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                // Elements with their own child elements are skipped, so nested sections never
                // reach a property.
                if (!child.HasElements)
                {
                    SetValue(obj, child.Name.LocalName, child.Value);
                }
            }
        }

        private void SetValue(object obj, string name, string value)
        {
            PropertyInfo property = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
            if (!converter.CanConvertFrom(typeof(string)))
            {
                return;
            }
            // Conversion uses the invariant culture, so "1.5" reads the same on every locale.
            // Conversion errors are not caught here.
            property.SetValue(obj, converter.ConvertFromInvariantString(value.Trim()), null);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Configuration
{
    /// <summary>
    /// Keeps a settings class in one XML file of its own, set per settings object with
    /// SetConfigurationPath. Each setting is an element; objects of [CustomSerializable] classes
    /// are written field by field (private ones too, base classes included), lists item by item.
    /// A value whose class differs from the declared one carries its type name, looked up in the
    /// assemblies given with SetConfigurationAssemblies.
    /// </summary>
    public class CustomXmlSettingsProvider : SettingsProvider
    {
        private const string PathKey = "CustomXmlSettingsProvider.path";
        private const string AssembliesKey = "CustomXmlSettingsProvider.assemblies";

        private string applicationName;

        public override string ApplicationName
        {
            get { return applicationName; }
            set { applicationName = value; }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize rejects a null or empty name, so a default name is given.
            base.Initialize(Utils.isEmpty(name) ? "CustomXmlSettingsProvider" : name, config);
        }

        public static void SetConfigurationAssemblies(SettingsBase settings, List<Assembly> assemblies)
        {
            settings.Context[AssembliesKey] = assemblies;
        }

        /// <summary>
        /// Points the settings at the file and drops the values read before, so the next read
        /// comes from that file.
        /// </summary>
        public static void SetConfigurationPath(SettingsBase settings, string path)
        {
            settings.Context[PathKey] = path;
            ApplicationSettingsBase appSettings = settings as ApplicationSettingsBase;
            // Reload drops the cached values. Without it, values read from the previous file would
            // stay.
            if (appSettings != null)
                appSettings.Reload();
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            string path = context[PathKey] as string;
            XmlElement root = null;
            // With no path or no file, every setting reads as null. Declared default values are
            // not applied here.
            if (path != null && File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                root = doc.DocumentElement;
            }
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                XmlElement element = root == null ? null : root[property.Name];
                value.PropertyValue = element == null ? null : ReadValue(element, property.PropertyType, context);
                // Values that were just loaded are not treated as changed.
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            string path = context[PathKey] as string;
            // With no path set, saving writes nothing.
            if (path == null)
                return;
            XmlDocument doc = new XmlDocument();
            // The file is rebuilt from this collection on every save. Elements for settings not in
            // the collection are not kept.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("settings");
            doc.AppendChild(root);
            foreach (SettingsPropertyValue value in collection)
            {
                // Setting names become element names, so they must be valid XML names or
                // CreateElement throws.
                XmlElement element = doc.CreateElement(value.Name);
                WriteValue(element, value.PropertyValue, value.Property.PropertyType);
                root.AppendChild(element);
            }
            // The folder must exist before Save, or Save fails with DirectoryNotFoundException.
            CustomPath.EnsurePath(path);
            doc.Save(path);
        }

        private static bool IsSimple(Type type)
        {
            // decimal is not a primitive type, so it is listed explicitly.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        private static IEnumerable<FieldInfo> SerializableFields(Type type)
        {
            // DeclaredOnly lists each level's fields once. Walking BaseType reaches private fields
            // of base classes, which GetFields on the derived type leaves out.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsDefined(typeof(CustomSerializableAttribute), false))
                        yield return field;
        }

        private static Type ItemType(Type listType)
        {
            // Items of a non-generic list are declared as object, so each item carries a type
            // attribute.
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        private static void WriteValue(XmlElement element, object value, Type declared)
        {
            if (value == null)
            {
                element.SetAttribute("null", "true");
                return;
            }
            Type type = value.GetType();
            if (type != declared)
                element.SetAttribute("type", type.FullName);
            XmlDocument doc = element.OwnerDocument;
            if (IsSimple(type))
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                // An empty string writes no text, and InnerText reads it back as "".
                if (text.Length > 0)
                    element.InnerText = text;
            }
            else if (value is IList)
            {
                foreach (object o in (IList)value)
                {
                    XmlElement item = doc.CreateElement("item");
                    WriteValue(item, o, ItemType(type));
                    element.AppendChild(item);
                }
            }
            else
            {
                foreach (FieldInfo field in SerializableFields(type))
                {
                    XmlElement child = doc.CreateElement(field.Name);
                    WriteValue(child, field.GetValue(value), field.FieldType);
                    element.AppendChild(child);
                }
            }
        }

        private static Type FindType(string name, SettingsContext context)
        {
            List<Assembly> assemblies = new List<Assembly>();
            // Assemblies given by the caller are searched first, so they win when a type name
            // appears in several assemblies.
            if (context[AssembliesKey] is List<Assembly>)
                assemblies.AddRange((List<Assembly>)context[AssembliesKey]);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly.GetType(name);
                if (type != null)
                    return type;
            }
            // An unknown type name aborts the whole read of the settings.
            throw new TypeLoadException(name);
        }

        private static object ReadValue(XmlElement element, Type type, SettingsContext context)
        {
            if (element.GetAttribute("null") == "true")
                return null;
            if (element.HasAttribute("type"))
                type = FindType(element.GetAttribute("type"), context);
            // Enums are handled before IsSimple because Convert.ChangeType cannot convert text to
            // an enum.
            if (type.IsEnum)
                return Enum.Parse(type, element.InnerText);
            if (IsSimple(type))
                return Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
            // Private parameterless constructors are allowed. Fields missing from the XML keep
            // what the constructor set.
            object result = Activator.CreateInstance(type, true);
            if (result is IList)
            {
                // Only element children are read, so whitespace and comments are skipped, and item
                // order is kept.
                foreach (XmlElement item in ChildElements(element))
                    ((IList)result).Add(ReadValue(item, ItemType(type), context));
            }
            else
            {
                foreach (FieldInfo field in SerializableFields(type))
                {
                    // If several children share the name, the first one is used.
                    XmlElement child = element[field.Name];
                    if (child != null)
                        field.SetValue(result, ReadValue(child, field.FieldType, context));
                }
            }
            return result;
        }

        private static List<XmlElement> ChildElements(XmlElement element)
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlNode node in element.ChildNodes)
                if (node is XmlElement)
                    list.Add((XmlElement)node);
            return list;
        }
    }
}

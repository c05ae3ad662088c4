/*
 * Write walks each behaviour entry through WriteValue, which picks one element kind per value and
 * recurses into containers and fields. Read rebuilds entries with ReadValue in the same document
 * order. Campaign objects and host singletons are resolved against the running game, so Read needs
 * a loaded campaign and world. Write numbers each new reference object, and Read keeps a matching
 * id table, so shared and cyclic references come back as one object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;

namespace Launcher
{
    // The host's save file: the behaviours' data from Campaign.SaveBehaviorData written as XML.
    // Campaign objects (heroes, clans, settlements, items...) are stored by type and id, behaviours
    // by type, everything else field by field with shared references kept.
    public static class SaveFile
    {
        /// <summary>
        /// AllFields adds DeclaredOnly and walks the base types itself, so the private fields of
        /// base classes are included too.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Write(string path, double time, Dictionary<string, Dictionary<string, object>> data)
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("save");
            // The "R" format under the invariant culture lets double.Parse in Read get back
            // exactly the same value in any locale.
            root.SetAttribute("time", time.ToString("R", CultureInfo.InvariantCulture));
            document.AppendChild(root);
            // Keyed by identity, not Equals, and shared by all behaviours, so a reference
            // appearing in two behaviours is written once and referenced after.
            var ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            foreach (var behavior in data)
            {
                XmlElement element = document.CreateElement("behavior");
                element.SetAttribute("type", behavior.Key);
                foreach (var value in behavior.Value)
                {
                    XmlElement entry = document.CreateElement("entry");
                    entry.SetAttribute("key", value.Key);
                    entry.AppendChild(WriteValue(document, value.Value, ids));
                    element.AppendChild(entry);
                }

                root.AppendChild(element);
            }

            document.Save(path);
        }

        public static Dictionary<string, Dictionary<string, object>> Read(string path, out double time)
        {
            var document = new XmlDocument();
            document.Load(path);
            time = double.Parse(document.DocumentElement.GetAttribute("time"), CultureInfo.InvariantCulture);
            // One table for the whole file, matching Write's single ids table, so ref ids resolve
            // across behaviours.
            var objects = new Dictionary<string, object>();
            var data = new Dictionary<string, Dictionary<string, object>>();
            foreach (XmlElement behavior in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                var values = new Dictionary<string, object>();
                foreach (XmlElement entry in behavior.ChildNodes.OfType<XmlElement>())
                {
                    // Each entry holds exactly one value element; First throws on an empty entry.
                    values[entry.GetAttribute("key")] = ReadValue(entry.ChildNodes.OfType<XmlElement>().First(), objects);
                }

                data[behavior.GetAttribute("type")] = values;
            }

            return data;
        }

        private static XmlElement WriteValue(XmlDocument document, object value, Dictionary<object, int> ids)
        {
            // Delegates are written as null and so load back as null.
            if (value == null || value is Delegate)
            {
                return document.CreateElement("null");
            }

            Type type = value.GetType();
            XmlElement element;
            // Scalars carry their assembly-qualified type so Read can convert the text back; an
            // enum is written as its underlying number, e.g. an int-backed value 3 becomes "3".
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                element = document.CreateElement("value");
                element.SetAttribute("type", type.AssemblyQualifiedName);
                element.InnerText = Convert.ToString(type.IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(type)) : value, CultureInfo.InvariantCulture);
                return element;
            }

            // Without this check, a Type would fall through to the field-by-field path.
            if (value is Type typeValue)
            {
                element = document.CreateElement("typeof");
                element.InnerText = typeValue.AssemblyQualifiedName;
                return element;
            }

            // Only the type and StringId are written, and Read looks the object up again, so its
            // state is never stored here.
            if (value is MBObjectBase campaignObject)
            {
                element = document.CreateElement("object");
                element.SetAttribute("type", type.AssemblyQualifiedName);
                element.SetAttribute("id", campaignObject.StringId);
                return element;
            }

            // Only the type is written; on load these resolve to the live campaign, game or
            // behaviour of that type.
            if (value is CampaignBehaviorBase || value is Campaign || value is Game)
            {
                element = document.CreateElement("host");
                element.SetAttribute("type", type.AssemblyQualifiedName);
                return element;
            }

            // A reference object already visited, in this entry or an earlier one, becomes a ref;
            // value types are never numbered, so they are written in full each time.
            if (!type.IsValueType && ids.TryGetValue(value, out int id))
            {
                element = document.CreateElement("ref");
                element.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
                return element;
            }

            // Sets are found through ISet<> because they implement neither IList nor IDictionary;
            // a type that is both a list and a set is treated as a list.
            bool isSet = !(value is IList) && !(value is IDictionary) && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISet<>));
            // The element name chooses how ReadValue rebuilds the value; arrays also implement
            // IList and are written by the list loop below.
            element = document.CreateElement(value is Array ? "array" : value is IDictionary ? "map" : value is IList ? "list" : isSet ? "set" : "fields");
            element.SetAttribute("type", type.AssemblyQualifiedName);
            if (!type.IsValueType)
            {
                // The id is registered before any child is written, so a cycle back to this object
                // writes a ref instead of recursing forever; ids count from 0 in visit order, e.g.
                // the third new object gets 2.
                ids[value] = ids.Count;
                element.SetAttribute("id", (ids.Count - 1).ToString(CultureInfo.InvariantCulture));
            }

            if (value is IDictionary dictionary)
            {
                foreach (DictionaryEntry pair in dictionary)
                {
                    element.AppendChild(WriteValue(document, pair.Key, ids));
                    element.AppendChild(WriteValue(document, pair.Value, ids));
                }
            }
            else if (value is IList || isSet)
            {
                foreach (object item in (IEnumerable)value)
                {
                    element.AppendChild(WriteValue(document, item, ids));
                }
            }
            else
            {
                foreach (FieldInfo field in AllFields(type))
                {
                    XmlElement child = WriteValue(document, field.GetValue(value), ids);
                    // The tag includes the declaring type, so a base field and a derived field
                    // with the same name stay apart.
                    child.SetAttribute("field", field.DeclaringType.Name + "." + field.Name);
                    element.AppendChild(child);
                }
            }

            return element;
        }

        private static object ReadValue(XmlElement element, Dictionary<string, object> objects)
        {
            // throwOnError is true, so a saved type that no longer loads fails the whole read.
            Type type = element.HasAttribute("type") ? Type.GetType(element.GetAttribute("type"), true) : null;
            switch (element.Name)
            {
                case "null":
                    return null;
                case "value":
                    return type.IsEnum
                        ? Enum.ToObject(type, Convert.ChangeType(element.InnerText, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture))
                        : Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
                case "typeof":
                    return Type.GetType(element.InnerText, true);
                case "object":
                    return FindCampaignObject(type, element.GetAttribute("id"));
                case "host":
                    return typeof(Campaign).IsAssignableFrom(type) ? Campaign.Current
                        : typeof(Game).IsAssignableFrom(type) ? (object)Game.Current
                        : Campaign.Current.CampaignBehaviors.FirstOrDefault(b => b.GetType() == type);
                case "ref":
                    // Resolves only ids already registered; containers are registered before their
                    // children are read, so back references inside cycles work.
                    return objects[element.GetAttribute("id")];
            }

            List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().ToList();
            object value;
            if (element.Name == "array")
            {
                var array = Array.CreateInstance(type.GetElementType(), children.Count);
                // Registered at full length before its items are read, so an item that points back
                // to the array gets this same instance.
                Remember(element, array, objects);
                for (int i = 0; i < children.Count; i++)
                {
                    array.SetValue(ReadValue(children[i], objects), i);
                }

                return array;
            }

            // Plain objects are created without running a constructor; collections use their
            // parameterless constructor, public or not, so they have storage to add to.
            value = element.Name == "fields" ? FormatterServices.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
            Remember(element, value, objects);
            if (value is IDictionary dictionary)
            {
                // Children alternate key then value, as Write emitted them; a lone trailing child
                // is ignored.
                for (int i = 0; i + 1 < children.Count; i += 2)
                {
                    dictionary[ReadValue(children[i], objects)] = ReadValue(children[i + 1], objects);
                }
            }
            else if (value is IList list)
            {
                foreach (XmlElement child in children)
                {
                    list.Add(ReadValue(child, objects));
                }
            }
            else if (element.Name == "set")
            {
                MethodInfo add = type.GetMethod("Add");
                foreach (XmlElement child in children)
                {
                    add.Invoke(value, new[] { ReadValue(child, objects) });
                }
            }
            else
            {
                // Uses the same declaring-type-and-name key as Write; saved fields with no match
                // are skipped, and fields missing from the file keep their zero default.
                Dictionary<string, FieldInfo> fields = AllFields(type).ToDictionary(f => f.DeclaringType.Name + "." + f.Name);
                foreach (XmlElement child in children)
                {
                    if (fields.TryGetValue(child.GetAttribute("field"), out FieldInfo field))
                    {
                        field.SetValue(value, ReadValue(child, objects));
                    }
                }
            }

            return value;
        }

        private static void Remember(XmlElement element, object value, Dictionary<string, object> objects)
        {
            if (element.HasAttribute("id"))
            {
                objects[element.GetAttribute("id")] = value;
            }
        }

        /// <summary>
        /// Searches heroes, clans, kingdoms, settlements and mobile parties for the exact runtime
        /// type and StringId, then falls back to MBObjectManager.GetObject for that type. A miss
        /// prints a notice and returns null, so the loaded value becomes null and the read goes on.
        /// </summary>
        private static object FindCampaignObject(Type type, string id)
        {
            IEnumerable<MBObjectBase> candidates = CampaignObjectManager.Current.AllHeroes.Cast<MBObjectBase>()
                .Concat(CampaignObjectManager.Current.Clans).Concat(CampaignObjectManager.Current.Kingdoms)
                .Concat(CampaignObjectManager.Current.Settlements).Concat(MobileParty.All);
            object found = candidates.FirstOrDefault(o => o.GetType() == type && o.StringId == id);
            if (found == null)
            {
                // GetObject is generic, so the overload taking a string is found by reflection and
                // closed over the saved type at runtime.
                MethodInfo getObject = typeof(MBObjectManager).GetMethods().First(m => m.Name == "GetObject" && m.GetParameters()[0].ParameterType == typeof(string));
                found = getObject.MakeGenericMethod(type).Invoke(MBObjectManager.Instance, new object[] { id });
            }

            if (found == null)
            {
                Console.WriteLine("[load] no " + type.Name + " " + id + " in this world");
            }

            return found;
        }

        /// <summary>
        /// Climbs from the type to its bases, stopping before object, and yields each level's own
        /// fields once; constants and delegate-typed fields are left out.
        /// </summary>
        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Identity comparison with the runtime identity hash, so an overridden Equals or
        /// GetHashCode can't merge two distinct objects in the id table.
        /// </summary>
        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}

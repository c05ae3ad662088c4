// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaleWorlds.Library;

namespace TaleWorlds.ObjectSystem
{
    public sealed class MBObjectManager
    {
        private static MBObjectManager _instance;
        private readonly Dictionary<string, Type> _typesByXmlName = new Dictionary<string, Type>();
        private readonly List<MBObjectBase> _objects = new List<MBObjectBase>();
        private uint _lastId;

        /// <summary>
        /// On first read this stub creates a manager itself, whereas the game's Instance stays null
        /// until Init has been called.
        /// </summary>
        public static MBObjectManager Instance => _instance ?? Init();

        public static MBObjectManager Init()
        {
            _instance = new MBObjectManager();
            return _instance;
        }

        public void RegisterType<T>(string classPrefix, string classListPrefix) where T : MBObjectBase
        {
            _typesByXmlName[classPrefix] = typeof(T);
            _typesByXmlName[classListPrefix] = typeof(T);
        }

        public T RegisterObject<T>(T obj) where T : MBObjectBase
        {
            T existing = GetObject<T>(obj.StringId);
            if (existing != null)
            {
                return existing;
            }
            Add(obj);
            return obj;
        }

        public T RegisterPresumedObject<T>(T obj) where T : MBObjectBase
        {
            return RegisterObject(obj);
        }

        public T GetObject<T>(string objectName) where T : MBObjectBase
        {
            return _objects.OfType<T>().FirstOrDefault(o => o.StringId == objectName);
        }

        public T GetObject<T>(Func<T, bool> predicate) where T : MBObjectBase
        {
            return _objects.OfType<T>().FirstOrDefault(predicate);
        }

        public T GetFirstObject<T>() where T : MBObjectBase
        {
            return _objects.OfType<T>().FirstOrDefault();
        }

        public MBReadOnlyList<T> GetObjectTypeList<T>() where T : MBObjectBase
        {
            return new MBReadOnlyList<T>(_objects.OfType<T>());
        }

        // Reads a reference such as culture="Culture.empire"; an object not loaded yet is created
        // empty and filled in when its own node is read.
        public T ReadObjectReferenceFromXml<T>(string attributeName, XmlNode node) where T : MBObjectBase
        {
            string value = node.Attributes?[attributeName]?.Value;
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            int dot = value.IndexOf('.');
            Type type = typeof(T);
            if (dot > 0 && _typesByXmlName.TryGetValue(value.Substring(0, dot), out Type registered) && typeof(T).IsAssignableFrom(registered))
            {
                type = registered;
            }
            return (T)GetPresumedObject(type, dot > 0 ? value.Substring(dot + 1) : value);
        }

        public void LoadXml(string xmlPath)
        {
            XmlDocument document = CreateDocumentFromXmlFile(xmlPath, null);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && _typesByXmlName.TryGetValue(node.Name, out Type type))
                {
                    GetPresumedObject(type, node.Attributes?["id"]?.Value).Deserialize(this, node);
                }
            }
        }

        /// <summary>
        /// In this stub xsdPath and forceSkipValidation are ignored, so the file loads with no
        /// schema check at all. The game validates the document against the given schema unless
        /// skipping is forced.
        /// </summary>
        public static XmlDocument CreateDocumentFromXmlFile(string xmlPath, string xsdPath, bool forceSkipValidation = false)
        {
            XmlDocument document = new XmlDocument();
            document.Load(xmlPath);
            return document;
        }

        private MBObjectBase GetPresumedObject(Type type, string id)
        {
            MBObjectBase obj = _objects.FirstOrDefault(o => o.StringId == id && type.IsInstanceOfType(o));
            if (obj == null)
            {
                obj = (MBObjectBase)Activator.CreateInstance(type, true);
                obj.StringId = id;
                Add(obj);
            }
            return obj;
        }

        private void Add(MBObjectBase obj)
        {
            obj.Id = new MBGUID(++_lastId);
            _objects.Add(obj);
        }
    }
}

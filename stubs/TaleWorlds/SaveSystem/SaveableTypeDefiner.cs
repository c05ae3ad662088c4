// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;

namespace TaleWorlds.SaveSystem
{
    public abstract class SaveableTypeDefiner
    {
        private readonly int _saveBaseId;
        private readonly Dictionary<Type, int> _classDefinitions = new Dictionary<Type, int>();
        private readonly List<Type> _containerDefinitions = new List<Type>();

        protected SaveableTypeDefiner(int saveBaseId)
        {
            _saveBaseId = saveBaseId;
        }

        public IReadOnlyDictionary<Type, int> ClassDefinitions => _classDefinitions;
        public IReadOnlyList<Type> ContainerDefinitions => _containerDefinitions;

        /// <summary>
        /// Only class and container definitions are collected in this stub. The game's definer also
        /// has separate override steps for struct, interface and enum types, and this stub never
        /// calls them.
        /// </summary>
        public void Initialize()
        {
            DefineClassTypes();
            DefineContainerDefinitions();
        }

        protected virtual void DefineClassTypes()
        {
        }

        protected virtual void DefineContainerDefinitions()
        {
        }

        protected void AddClassDefinition(Type type, int saveId)
        {
            _classDefinitions[type] = _saveBaseId + saveId;
        }

        protected void ConstructContainerDefinition(Type type)
        {
            if (!_containerDefinitions.Contains(type))
            {
                _containerDefinitions.Add(type);
            }
        }
    }
}

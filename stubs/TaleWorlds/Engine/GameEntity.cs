// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class GameEntity
    {
        private readonly List<GameEntity> _children = new List<GameEntity>();
        private readonly List<GameEntityComponent> _components = new List<GameEntityComponent>();
        private readonly List<ScriptComponentBehavior> _scripts = new List<ScriptComponentBehavior>();
        private readonly List<string> _tags = new List<string>();
        private readonly List<MetaMesh> _multiMeshes = new List<MetaMesh>();
        private MatrixFrame _frame = MatrixFrame.Identity;

        public GameEntity(Scene scene, string name = "")
        {
            Scene = scene;
            Name = name ?? "";
        }

        public string Name { get; set; }

        public Scene Scene { get; private set; }

        public Skeleton Skeleton { get; set; }

        public GameEntity Parent { get; private set; }

        public EntityFlags EntityFlags { get; set; }

        public bool IsVisible { get; private set; } = true;

        public bool IsRemoved { get; private set; }

        public int ChildCount => _children.Count;

        public IReadOnlyList<MetaMesh> MultiMeshes => _multiMeshes;

        public string[] Tags => _tags.ToArray();

        public Vec3 GlobalPosition => GetGlobalFrame().origin;

        /// <summary>
        /// isModifiableFromEditor is ignored, and the entity is only a managed object added to the
        /// scene, with no engine entity behind it.
        /// </summary>
        public static GameEntity CreateEmpty(Scene scene, bool isModifiableFromEditor = true)
        {
            GameEntity entity = new GameEntity(scene);
            scene?.AddEntity(entity);
            return entity;
        }

        // A prefab the modules ship (Modules/*/Prefabs/*.xml) brings its tags and children.
        public static GameEntity Instantiate(Scene scene, string prefabName, MatrixFrame frame)
        {
            XmlNode prefab = Scene.ModuleFiles("Prefabs", "*.xml").Select(LoadXml)
                .Select(d => d.SelectSingleNode("/prefabs/game_entity[@name='" + prefabName + "']")).FirstOrDefault(n => n != null);
            GameEntity entity = prefab != null ? FromXml(scene, prefab, false) : new GameEntity(scene, prefabName);
            entity._frame = frame;
            scene?.AddEntity(entity);
            return entity;
        }

        internal static GameEntity FromXml(Scene scene, XmlNode node, bool readFrame)
        {
            var entity = new GameEntity(scene, node.Attributes?["name"]?.Value);
            foreach (XmlNode tag in node.SelectNodes("tags/tag"))
            {
                entity.AddTag(tag.Attributes?["name"]?.Value);
            }
            string[] position = (node.SelectSingleNode("transform")?.Attributes?["position"]?.Value ?? "").Split(',');
            if (readFrame && position.Length == 3)
            {
                entity._frame.origin = new Vec3(ParseFloat(position[0]), ParseFloat(position[1]), ParseFloat(position[2]));
            }
            foreach (XmlNode script in node.SelectNodes("scripts/script"))
            {
                Type type = new[] { typeof(GameEntity).Assembly }.Concat(TaleWorlds.MountAndBlade.Module.CurrentModule.SubModules.Select(s => s.GetType().Assembly)).Distinct()
                    .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == script.Attributes?["name"]?.Value && typeof(ScriptComponentBehavior).IsAssignableFrom(t));
                if (type != null)
                {
                    entity.AddScriptComponent((ScriptComponentBehavior)Activator.CreateInstance(type));
                }
            }
            foreach (XmlNode child in node.SelectNodes("children/game_entity"))
            {
                GameEntity childEntity = FromXml(scene, child, true);
                entity.AddChild(childEntity);
            }
            return entity;
        }

        private static XmlDocument LoadXml(string file)
        {
            var document = new XmlDocument();
            document.Load(file);
            return document;
        }

        private static float ParseFloat(string text)
        {
            return float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }

        public void AddTag(string tag)
        {
            if (!_tags.Contains(tag))
            {
                _tags.Add(tag);
            }
        }

        public bool HasTag(string tag)
        {
            return _tags.Contains(tag);
        }

        public IEnumerable<GameEntity> GetChildren()
        {
            return _children.ToList();
        }

        /// <summary>
        /// autoLocalizeFrame is ignored, so the child's stored frame is never converted into the
        /// parent's axes, whereas the game does that conversion when the flag is true.
        /// </summary>
        public void AddChild(GameEntity child, bool autoLocalizeFrame = false)
        {
            if (child == null || _children.Contains(child))
            {
                return;
            }
            child.Parent?._children.Remove(child);
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>
        /// keepPhysics, keepScenePointer, callScriptCallbacks and removeReason are ignored, so only
        /// the parent link is cut and the child's scripts get no callback.
        /// </summary>
        public void RemoveChild(GameEntity child, bool keepPhysics, bool keepScenePointer, bool callScriptCallbacks, int removeReason)
        {
            if (child != null && _children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void AddComponent(GameEntityComponent component)
        {
            if (component != null && !_components.Contains(component))
            {
                component.Owner = this;
                _components.Add(component);
            }
        }

        public bool RemoveComponent(GameEntityComponent component)
        {
            if (component != null && _components.Remove(component))
            {
                component.Owner = null;
                return true;
            }
            return false;
        }

        public void AddScriptComponent(ScriptComponentBehavior script)
        {
            if (script != null && !_scripts.Contains(script))
            {
                _scripts.Add(script);
                script.AttachTo(this);
            }
        }

        public bool HasScriptOfType<T>() where T : ScriptComponentBehavior
        {
            return _scripts.OfType<T>().Any();
        }

        public T GetFirstScriptOfType<T>() where T : ScriptComponentBehavior
        {
            return _scripts.OfType<T>().FirstOrDefault();
        }

        public void AddMultiMesh(MetaMesh metaMesh, bool updateVisMask = true)
        {
            if (metaMesh != null)
            {
                _multiMeshes.Add(metaMesh);
            }
        }

        /// <summary>
        /// When no mesh exists, this creates an empty one and returns it, where the game returns
        /// null.
        /// </summary>
        public Mesh GetFirstMesh()
        {
            foreach (MetaMesh metaMesh in _multiMeshes)
            {
                if (metaMesh.MeshCount > 0)
                {
                    return metaMesh.GetMeshAtIndex(0);
                }
            }
            if (_multiMeshes.Count == 0)
            {
                _multiMeshes.Add(new MetaMesh(Name));
            }
            return _multiMeshes[0].AddMesh(new Mesh());
        }

        internal IReadOnlyList<GameEntityComponent> Components => _components;

        public void RemoveAllParticleSystems()
        {
            _components.RemoveAll(c => c is ParticleSystem);
        }

        public MatrixFrame GetFrame()
        {
            return _frame;
        }

        public void SetFrame(ref MatrixFrame frame)
        {
            _frame = frame;
        }

        // A child's frame is held in its parent's axes.
        public MatrixFrame GetGlobalFrame()
        {
            if (Parent == null)
            {
                return _frame;
            }
            MatrixFrame parent = Parent.GetGlobalFrame();
            Vec3 ToParent(Vec3 v) => parent.rotation.s * v.x + parent.rotation.f * v.y + parent.rotation.u * v.z;
            return new MatrixFrame(new Mat3(ToParent(_frame.rotation.s), ToParent(_frame.rotation.f), ToParent(_frame.rotation.u)), parent.origin + ToParent(_frame.origin));
        }

        public void SetGlobalFrame(ref MatrixFrame frame)
        {
            if (Parent == null)
            {
                _frame = frame;
                return;
            }
            MatrixFrame parent = Parent.GetGlobalFrame();
            Vec3 ToLocal(Vec3 v) => new Vec3(Vec3.DotProduct(v, parent.rotation.s), Vec3.DotProduct(v, parent.rotation.f), Vec3.DotProduct(v, parent.rotation.u));
            _frame = new MatrixFrame(new Mat3(ToLocal(frame.rotation.s), ToLocal(frame.rotation.f), ToLocal(frame.rotation.u)), ToLocal(frame.origin - parent.origin));
        }

        public void SetVisibilityExcludeParents(bool visible)
        {
            IsVisible = visible;
        }

        public void Remove(int removeReason)
        {
            if (IsRemoved)
            {
                return;
            }
            IsRemoved = true;
            foreach (ScriptComponentBehavior script in _scripts.ToList())
            {
                script.Detach(removeReason);
            }
            Parent?._children.Remove(this);
            Parent = null;
            Scene?.RemoveEntity(this, removeReason);
        }
    }
}

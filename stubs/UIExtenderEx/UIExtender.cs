// Small replacement for UIExtenderEx: registers a module's view model mixins and prefab extensions and applies them
// once enabled. Mixins: each view model of a target type the host creates gets its mixins (a Harmony postfix on the
// target's constructors); a mixin's OnRefresh runs after the view model method its attribute names (RefreshValues
// unless named), its OnFinalize after the view model's OnFinalize (each patched only when some mixin overrides it);
// GetMixins, TryGetDataSourceValue and TryExecuteDataSourceMethod reach the mixins' data-source members by name.
// Prefab extensions: the host's movie loader calls ApplyPrefabExtensions(movie, document), which inserts each
// extension's file, read from <module>/GUI/PrefabExtensions/<name>.xml (the host's module folder, else
// Modules/<module>/GUI/PrefabExtensions next to the module's assembly or the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Xml;
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.Prefabs2;
using Bannerlord.UIExtenderEx.ViewModels;
using HarmonyLib;
using TaleWorlds.Library;

namespace Bannerlord.UIExtenderEx
{
    public class UIExtender
    {
        private sealed class MixinRegistration
        {
            public Type MixinType;
            public Type TargetType;
            public string RefreshMethodName;
        }

        private sealed class PrefabRegistration
        {
            public Type PatchType;
            public string Movie;
            public string XPath;
            public string ModuleName;
        }

        private sealed class AttachedMixin
        {
            public IViewModelMixin Mixin;
            public MixinRegistration Registration;
        }

        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly object Lock = new object();
        private static readonly Harmony Harmony = new Harmony("Bannerlord.UIExtenderEx");
        private static readonly HashSet<MethodBase> PatchedMethods = new HashSet<MethodBase>();
        private static readonly List<MixinRegistration> EnabledMixins = new List<MixinRegistration>();
        private static readonly List<PrefabRegistration> EnabledPrefabs = new List<PrefabRegistration>();
        private static readonly ConditionalWeakTable<object, List<AttachedMixin>> Attached = new ConditionalWeakTable<object, List<AttachedMixin>>();

        private readonly List<MixinRegistration> _mixins = new List<MixinRegistration>();
        private readonly List<PrefabRegistration> _prefabs = new List<PrefabRegistration>();
        private bool _enabled;

        private UIExtender(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }

        public static UIExtender Create(string moduleName)
        {
            return new UIExtender(moduleName);
        }

        public void Register(IEnumerable<Type> types)
        {
            foreach (Type type in types)
            {
                bool known = false;
                ViewModelMixinAttribute mixin = type.GetCustomAttribute<ViewModelMixinAttribute>();
                Type target = FindMixinTarget(type);
                if (mixin != null && target != null)
                {
                    _mixins.Add(new MixinRegistration { MixinType = type, TargetType = target, RefreshMethodName = mixin.RefreshMethodName });
                    known = true;
                }
                if (typeof(PrefabExtensionInsertPatch).IsAssignableFrom(type))
                {
                    foreach (PrefabExtensionAttribute prefab in type.GetCustomAttributes<PrefabExtensionAttribute>())
                    {
                        _prefabs.Add(new PrefabRegistration { PatchType = type, Movie = prefab.Movie, XPath = prefab.XPath, ModuleName = ModuleName });
                        known = true;
                    }
                }
                if (!known)
                {
                    Console.WriteLine("UIExtender: " + type.FullName + " is neither a view model mixin nor a prefab extension.");
                }
            }
        }

        /// <summary>
        /// This stub can't undo enabling: there is no Disable, which UIExtenderEx offers.
        /// Registrations and Harmony patches stay for the life of the process.
        /// </summary>
        public void Enable()
        {
            lock (Lock)
            {
                if (_enabled)
                {
                    return;
                }
                _enabled = true;
                EnabledMixins.AddRange(_mixins);
                EnabledPrefabs.AddRange(_prefabs);
                foreach (MixinRegistration registration in _mixins)
                {
                    foreach (ConstructorInfo constructor in registration.TargetType.GetConstructors(AnyInstance))
                    {
                        Patch(constructor, nameof(ConstructorPostfix));
                    }
                    if (Overrides(registration.MixinType, nameof(IViewModelMixin.OnRefresh)))
                    {
                        Patch(FindMethod(registration.TargetType, registration.RefreshMethodName), nameof(RefreshPostfix));
                    }
                    if (Overrides(registration.MixinType, nameof(IViewModelMixin.OnFinalize)))
                    {
                        Patch(FindMethod(registration.TargetType, "OnFinalize"), nameof(FinalizePostfix));
                    }
                }
            }
        }

        public static IReadOnlyList<IViewModelMixin> GetMixins(object viewModel)
        {
            return viewModel != null && Attached.TryGetValue(viewModel, out List<AttachedMixin> list)
                ? list.Select(a => a.Mixin).ToList()
                : new List<IViewModelMixin>();
        }

        public static bool TryGetDataSourceValue(object viewModel, string name, out object value)
        {
            foreach (IViewModelMixin mixin in GetMixins(viewModel))
            {
                PropertyInfo property = mixin.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.IsDefined(typeof(DataSourcePropertyAttribute), true))
                {
                    value = property.GetValue(mixin);
                    return true;
                }
            }
            value = null;
            return false;
        }

        public static bool TryExecuteDataSourceMethod(object viewModel, string name)
        {
            foreach (IViewModelMixin mixin in GetMixins(viewModel))
            {
                MethodInfo method = mixin.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (method != null && method.IsDefined(typeof(DataSourceMethodAttribute), true))
                {
                    method.Invoke(mixin, null);
                    return true;
                }
            }
            return false;
        }

        public static void ApplyPrefabExtensions(string movieName, XmlDocument document)
        {
            List<PrefabRegistration> registrations;
            lock (Lock)
            {
                registrations = EnabledPrefabs.Where(p => p.Movie == movieName).ToList();
            }
            foreach (PrefabRegistration registration in registrations)
            {
                var patch = (PrefabExtensionInsertPatch)Activator.CreateInstance(registration.PatchType, true);
                XmlDocument content = LoadContent(registration, patch);
                if (content?.DocumentElement == null)
                {
                    continue;
                }
                List<XmlNode> targets = document.SelectNodes(registration.XPath).Cast<XmlNode>().ToList();
                if (targets.Count == 0)
                {
                    Console.WriteLine("UIExtender: " + registration.PatchType.Name + " finds nothing at " + registration.XPath + " in movie " + movieName + ".");
                }
                foreach (XmlNode target in targets)
                {
                    XmlNode inserted = document.ImportNode(content.DocumentElement, true);
                    // Only Prepend, Append and Child insert anything here. UIExtenderEx also
                    // supports Replace, ReplaceKeepChildren and Remove, which in this stub leave
                    // the document unchanged.
                    switch (patch.Type)
                    {
                        case InsertType.Prepend:
                            target.ParentNode.InsertBefore(inserted, target);
                            break;
                        case InsertType.Append:
                            target.ParentNode.InsertAfter(inserted, target);
                            break;
                        case InsertType.Child:
                            XmlNode children = target["Children"] ?? target.AppendChild(document.CreateElement("Children"));
                            if (patch.Index < children.ChildNodes.Count)
                            {
                                children.InsertBefore(inserted, children.ChildNodes[Math.Max(0, patch.Index)]);
                            }
                            else
                            {
                                children.AppendChild(inserted);
                            }
                            break;
                    }
                }
            }
        }

        private static XmlDocument LoadContent(PrefabRegistration registration, PrefabExtensionInsertPatch patch)
        {
            // This stub reads only content named by a file-name property. UIExtenderEx also takes
            // content given as text or as XML nodes through other attributes, so such a patch is
            // reported here as naming no file.
            PropertyInfo property = registration.PatchType.GetProperties(AnyInstance).FirstOrDefault(p => p.IsDefined(typeof(PrefabExtensionFileNameAttribute), true));
            string fileName = property?.GetValue(patch) as string;
            if (string.IsNullOrEmpty(fileName))
            {
                Console.WriteLine("UIExtender: " + registration.PatchType.Name + " names no file.");
                return null;
            }
            if (!Path.HasExtension(fileName))
            {
                fileName += ".xml";
            }
            string path = PrefabExtensionFolders(registration).Select(folder => Path.Combine(folder, fileName)).FirstOrDefault(File.Exists);
            if (path == null)
            {
                Console.WriteLine("UIExtender: prefab extension file " + fileName + " of " + registration.PatchType.Name + " not found.");
                return null;
            }
            var content = new XmlDocument();
            content.Load(path);
            return content;
        }

        private static IEnumerable<string> PrefabExtensionFolders(PrefabRegistration registration)
        {
            string modulePath = GetModuleFullPath(registration.ModuleName);
            if (modulePath != null)
            {
                yield return Path.Combine(modulePath, "GUI", "PrefabExtensions");
            }
            foreach (string root in new[] { Path.GetDirectoryName(registration.PatchType.Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
            {
                if (!string.IsNullOrEmpty(root))
                {
                    yield return Path.Combine(root, "Modules", registration.ModuleName, "GUI", "PrefabExtensions");
                    yield return Path.Combine(root, "GUI", "PrefabExtensions");
                }
            }
        }

        // The host's module folder, when the host offers TaleWorlds.ModuleManager.ModuleHelper and knows the module.
        private static string GetModuleFullPath(string moduleName)
        {
            Type helper = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("TaleWorlds.ModuleManager.ModuleHelper", false))
                .FirstOrDefault(t => t != null);
            MethodInfo method = helper?.GetMethod("GetModuleFullPath", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            try
            {
                return method?.Invoke(null, new object[] { moduleName }) as string;
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        private static Type FindMixinTarget(Type mixinType)
        {
            for (Type type = mixinType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseViewModelMixin<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            return null;
        }

        // Only mixins that override a hook need the view model method behind it patched.
        private static bool Overrides(Type mixinType, string name)
        {
            Type declaring = mixinType.GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null)?.DeclaringType;
            return declaring != null && !(declaring.IsGenericType && declaring.GetGenericTypeDefinition() == typeof(BaseViewModelMixin<>));
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsAbstract)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static void Patch(MethodBase original, string postfixName)
        {
            if (original == null || original.GetMethodBody() == null || !PatchedMethods.Add(original))
            {
                return;
            }
            try
            {
                Harmony.Patch(original, postfix: new HarmonyMethod(typeof(UIExtender).GetMethod(postfixName, BindingFlags.Static | BindingFlags.NonPublic)));
            }
            catch (Exception e)
            {
                Console.WriteLine("UIExtender: cannot patch " + original.DeclaringType?.FullName + "." + original.Name + ": " + e.Message);
            }
        }

        private static void ConstructorPostfix(object __instance)
        {
            List<MixinRegistration> registrations;
            lock (Lock)
            {
                registrations = EnabledMixins.Where(r => r.TargetType.IsInstanceOfType(__instance)).ToList();
            }
            foreach (MixinRegistration registration in registrations)
            {
                Attach(__instance, registration);
            }
        }

        // The mixin is listed before its constructor runs, so a refresh the constructor triggers already reaches it.
        private static void Attach(object viewModel, MixinRegistration registration)
        {
            List<AttachedMixin> list = Attached.GetOrCreateValue(viewModel);
            if (list.Any(a => a.Registration == registration))
            {
                return;
            }
            ConstructorInfo constructor = registration.MixinType.GetConstructors(AnyInstance).FirstOrDefault(c =>
            {
                ParameterInfo[] parameters = c.GetParameters();
                return parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(viewModel);
            });
            if (constructor == null)
            {
                Console.WriteLine("UIExtender: " + registration.MixinType.Name + " has no constructor taking " + viewModel.GetType().Name + ".");
                return;
            }
            var attached = new AttachedMixin
            {
                Mixin = (IViewModelMixin)FormatterServices.GetUninitializedObject(registration.MixinType),
                Registration = registration
            };
            list.Add(attached);
            try
            {
                constructor.Invoke(attached.Mixin, new[] { viewModel });
            }
            catch (TargetInvocationException e)
            {
                list.Remove(attached);
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        private static void RefreshPostfix(object __instance, MethodBase __originalMethod)
        {
            if (__instance == null || !Attached.TryGetValue(__instance, out List<AttachedMixin> list))
            {
                return;
            }
            foreach (AttachedMixin attached in list.ToList())
            {
                if (attached.Registration.RefreshMethodName == __originalMethod.Name)
                {
                    attached.Mixin.OnRefresh();
                }
            }
        }

        private static void FinalizePostfix(object __instance)
        {
            if (__instance == null || !Attached.TryGetValue(__instance, out List<AttachedMixin> list))
            {
                return;
            }
            foreach (AttachedMixin attached in list.ToList())
            {
                attached.Mixin.OnFinalize();
            }
            Attached.Remove(__instance);
        }
    }
}

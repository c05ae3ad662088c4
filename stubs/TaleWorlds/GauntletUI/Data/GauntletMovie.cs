// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Xml;
using TaleWorlds.Library;

namespace TaleWorlds.GauntletUI.Data
{
    /// <summary>
    /// Reads the prefab XML and prints its bound values and buttons to the console instead of
    /// building and drawing widgets as the game's Gauntlet UI does.
    /// </summary>
    public class GauntletMovie : IGauntletMovie
    {
        // A UI extension library loaded next to the module (UIExtenderEx) gets to patch prefabs and lend mixin values.
        private const string UIExtenderTypeName = "Bannerlord.UIExtenderEx.UIExtender";

        private GauntletMovie(string movieName, ViewModel viewModel, XmlDocument prefab)
        {
            MovieName = movieName;
            ViewModel = viewModel;
            Prefab = prefab;
        }

        public string MovieName { get; }

        public ViewModel ViewModel { get; }

        public XmlDocument Prefab { get; }

        public static GauntletMovie Load(string movieName, ViewModel viewModel, string prefabPath)
        {
            XmlDocument prefab = new XmlDocument();
            prefab.Load(prefabPath);
            CallUIExtender("ApplyPrefabExtensions", movieName, prefab);
            GauntletMovie movie = new GauntletMovie(movieName, viewModel, prefab);
            Console.WriteLine("[" + movieName + "]");
            movie.PrintBindings(prefab.DocumentElement, viewModel);
            return movie;
        }

        // A click on the button whose Id or Command.Click is that name: the command runs on the view model the button is
        // bound to (a mixin's method through the UI extension library). A hidden or disabled button takes no click and
        // shows its hint instead. False when the movie has no such button.
        public bool Click(string name)
        {
            XmlElement button = Prefab.SelectNodes("//*[@Command.Click]").OfType<XmlElement>()
                .FirstOrDefault(e => e.GetAttribute("Id") == name || e.GetAttribute("Command.Click") == name);
            if (button == null)
            {
                return false;
            }
            object context = ViewModel;
            foreach (XmlElement element in button.SelectNodes("ancestor-or-self::*[@DataSource]").OfType<XmlElement>())
            {
                context = ReadPath(context, element.GetAttribute("DataSource").Trim('{', '}'));
            }
            if (new[] { "IsVisible", "IsEnabled" }.Any(a => button.GetAttribute(a).StartsWith("@") && !(ReadPath(context, button.GetAttribute(a).Substring(1)) is true)))
            {
                string hint = ((XmlElement)button.SelectSingleNode(".//HintWidget"))?.GetAttribute("DataSource").Trim('{', '}');
                Console.WriteLine("[" + MovieName + "] " + name + " is disabled" + (string.IsNullOrEmpty(hint) ? "" : ": " + ReadPath(context, hint)));
                return true;
            }
            string command = button.GetAttribute("Command.Click");
            Console.WriteLine("[" + MovieName + "] " + name + " pressed");
            MethodInfo method = context?.GetType().GetMethod(command, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(context, null);
            }
            else
            {
                CallUIExtender("TryExecuteDataSourceMethod", context, command);
            }
            return true;
        }

        // Prints every "@Property" bound to a text attribute (Text, IntText, ...) or to a flag (IsSelected, IsEnabled, ...) and each named button,
        // following DataSource="{Property}" into sub view models and numbered list rows.
        private void PrintBindings(XmlElement element, object context)
        {
            if (element == null || context == null)
            {
                return;
            }
            foreach (XmlAttribute attribute in element.Attributes)
            {
                string value = attribute.Value.Trim();
                if (value.StartsWith("@") && (attribute.Name.EndsWith("Text") || attribute.Name.StartsWith("Is")))
                {
                    Console.WriteLine("  " + value.Substring(1) + ": " + ReadPath(context, value.Substring(1)));
                }
            }
            if (element.HasAttribute("Command.Click") && element.HasAttribute("Id"))
            {
                Console.WriteLine("  button " + element.GetAttribute("Id") + " (" + element.GetAttribute("Command.Click") + ")");
            }
            object childContext = context;
            string dataSource = element.GetAttribute("DataSource").Trim();
            if (dataSource.StartsWith("{") && dataSource.EndsWith("}"))
            {
                childContext = ReadPath(context, dataSource.Trim('{', '}'));
                XmlElement itemTemplate = element["ItemTemplate"];
                if (itemTemplate != null && childContext is IEnumerable items && !(childContext is string))
                {
                    int row = 0;
                    foreach (object item in items)
                    {
                        Console.WriteLine("  row " + row++);
                        foreach (XmlElement child in itemTemplate.ChildNodes.OfType<XmlElement>())
                        {
                            PrintBindings(child, item);
                        }
                    }
                    return;
                }
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                PrintBindings(child, childContext);
            }
        }

        private static object ReadPath(object context, string path)
        {
            object current = context;
            foreach (string name in path.Split('\\', '/', '.'))
            {
                if (current == null || name.Length == 0 || name == "..")
                {
                    return null;
                }
                PropertyInfo property = current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    current = property.GetValue(current);
                }
                else
                {
                    object[] arguments = { current, name, null };
                    current = CallUIExtender("TryGetDataSourceValue", arguments) is bool found && found ? arguments[2] : null;
                }
            }
            return current;
        }

        private static object CallUIExtender(string methodName, params object[] arguments)
        {
            Type extender = AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(UIExtenderTypeName, false))
                .FirstOrDefault(type => type != null);
            MethodInfo method = extender?.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            return method?.Invoke(null, arguments);
        }
    }
}

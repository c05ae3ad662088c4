// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class GameMenuManager
    {
        private readonly Dictionary<string, GameMenu> _menus = new Dictionary<string, GameMenu>();

        private readonly List<MenuContext> _contexts = new List<MenuContext>();

        private string _shownText;

        // The host's and the modules' [GameMenuInitializationHandler] methods, by menu id.
        private static ILookup<string, MethodInfo> _initializationHandlers;

        private static ILookup<string, MethodInfo> InitializationHandlers => _initializationHandlers = _initializationHandlers
            ?? new[] { typeof(GameMenuManager).Assembly }.Concat(TaleWorlds.MountAndBlade.Module.CurrentModule.SubModules.Select(s => s.GetType().Assembly)).Distinct()
                .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .SelectMany(m => m.GetCustomAttributes<GameMenuInitializationHandlerAttribute>().Select(a => (a.MenuId, m)))
                .ToLookup(h => h.MenuId, h => h.m);

        public GameMenuManager()
        {
            // The newest manager becomes the one the static GameMenu calls use. The game has no
            // such static and reaches its manager through the running campaign.
            Active = this;
        }

        // The manager of the running campaign; the static menu calls go to it.
        public static GameMenuManager Active { get; set; }

        public Location NextLocation { get; set; }

        public Location PreviousLocation { get; set; }

        public string NextMenu { get; private set; }

        public MenuContext CurrentMenuContext => _contexts.Count > 0 ? _contexts[_contexts.Count - 1] : null;

        public int MenuCount => _contexts.Count;

        public IEnumerable<GameMenu> Menus => _menus.Values;

        public void AddGameMenu(GameMenu gameMenu)
        {
            _menus[gameMenu.StringId] = gameMenu;
        }

        public GameMenu GetGameMenu(string menuId)
        {
            return menuId != null && _menus.TryGetValue(menuId, out GameMenu menu) ? menu : null;
        }

        public void SetNextMenu(string menuId)
        {
            NextMenu = menuId;
        }

        public void ActivateMenu(string menuId)
        {
            GameMenu menu = GetGameMenu(menuId);
            if (menu == null)
            {
                Console.WriteLine("[menu] unknown menu " + menuId);
                return;
            }
            var context = new MenuContext(menu);
            _contexts.Add(context);
            InitAndShow(context);
        }

        public void SwitchToMenu(string menuId)
        {
            GameMenu menu = GetGameMenu(menuId);
            if (menu == null)
            {
                Console.WriteLine("[menu] unknown menu " + menuId);
                return;
            }
            if (CurrentMenuContext == null)
            {
                _contexts.Add(new MenuContext(menu));
            }
            else
            {
                CurrentMenuContext.GameMenu = menu;
            }
            InitAndShow(CurrentMenuContext);
        }

        public void ExitToLast()
        {
            if (_contexts.Count > 0)
            {
                _contexts.RemoveAt(_contexts.Count - 1);
            }
            if (CurrentMenuContext != null)
            {
                InitAndShow(CurrentMenuContext);
            }
            else
            {
                Console.WriteLine("[menu] closed");
            }
        }

        // The menus opened after the first menuCount close (a finished encounter's); the one under them shows again.
        public void ExitToMenuCount(int menuCount)
        {
            if (_contexts.Count > menuCount)
            {
                _contexts.RemoveRange(menuCount + 1, _contexts.Count - menuCount - 1);
                ExitToLast();
            }
        }

        public void ExitAll()
        {
            _contexts.Clear();
        }

        public List<GameMenuOption> GetAvailableOptions(MenuContext context)
        {
            var available = new List<GameMenuOption>();
            foreach (GameMenuOption option in context.GameMenu.MenuOptions)
            {
                var args = new MenuCallbackArgs(context, option.Text);
                if (option.GetConditionsHold(args))
                {
                    available.Add(option);
                }
            }
            return available;
        }

        public void SelectOption(string optionId)
        {
            GameMenuOption option = CurrentMenuContext?.GameMenu.MenuOptions.FirstOrDefault(o => o.IdString == optionId);
            if (option == null)
            {
                Console.WriteLine("[menu] no option " + optionId);
                return;
            }
            SelectOption(option);
        }

        // The option itself, as a click on its place in the shown list picks it (two options may share an id).
        public void SelectOption(GameMenuOption option)
        {
            MenuContext context = CurrentMenuContext;
            var args = new MenuCallbackArgs(context, option.Text);
            if (!option.GetConditionsHold(args) || !args.IsEnabled)
            {
                Console.WriteLine("[menu] option " + option.IdString + " is not available" + (args.Tooltip != null ? ": " + args.Tooltip : ""));
                return;
            }
            option.RunConsequence(args);
        }

        public void Tick(CampaignTime dt)
        {
            MenuContext context = CurrentMenuContext;
            GameMenu menu = context?.GameMenu;
            if (menu == null || !menu.IsWaitMenu)
            {
                return;
            }
            var args = new MenuCallbackArgs(context, menu.MenuTitle);
            if (menu.TargetWaitHours > 0f)
            {
                menu.SetProgressOfWaitingInMenu(menu.Progress + (float)dt.ToHours / menu.TargetWaitHours);
            }
            menu.OnTick?.Invoke(args, dt);
            if (CurrentMenuContext == context && context.GameMenu == menu && menu.Progress >= 1f)
            {
                menu.SetProgressOfWaitingInMenu(0f);
                menu.OnWaitConsequence?.Invoke(args);
            }
            // The host redraws a wait menu each frame: a text the tick changed is shown again.
            if (CurrentMenuContext == context && context.GameMenu == menu && menu.MenuTitle.ToString() != _shownText)
            {
                Show(context);
            }
        }

        /// <summary>
        /// Menus and their options are written to the console here, whereas the game shows them in
        /// its own interface.
        /// </summary>
        public void Show(MenuContext context)
        {
            GameMenu menu = context.GameMenu;
            _shownText = menu.MenuTitle.ToString();
            Console.WriteLine("[menu " + menu.StringId + "] " + _shownText);
            int place = 0;
            foreach (GameMenuOption option in menu.MenuOptions)
            {
                var args = new MenuCallbackArgs(context, option.Text);
                // A condition may close the menu; a closed menu shows no more options.
                if (option.GetConditionsHold(args) && _contexts.Contains(context))
                {
                    Console.WriteLine("  " + place++ + " " + option.IdString + ": " + option.Text + (args.IsEnabled ? "" : " (disabled" + (args.Tooltip != null ? ": " + args.Tooltip : "") + ")"));
                }
            }
        }

        private void InitAndShow(MenuContext context)
        {
            GameMenu menu = context.GameMenu;
            var args = new MenuCallbackArgs(context, menu.MenuTitle);
            menu.OnInit?.Invoke(args);
            foreach (MethodInfo handler in InitializationHandlers[menu.StringId])
            {
                handler.Invoke(null, new object[] { args });
            }
            // The menu is open: the modules may leave it or switch it at once. A wait menu's first
            // frame ticks it before it is drawn.
            CampaignEventDispatcher.Instance.OnGameMenuOpened(args);
            if (CurrentMenuContext == context && context.GameMenu == menu && menu.IsWaitMenu)
            {
                menu.OnTick?.Invoke(args, CampaignTime.Zero);
            }
            if (CurrentMenuContext == context && context.GameMenu == menu)
            {
                Show(context);
            }
        }
    }
}

/*
 * Console verbs that open screens over the map, press their buttons and close them. OpenScreen
 * pushes a plain ScreenBase with one focused Gauntlet layer holding the named movie and view
 * model. CloseScreen pops only a screen of exactly that type. Press tries the shown movies in
 * order until one accepts the button, and PressSetting asks each of the module's settings
 * instances in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MCM.Abstractions.Base;
using MCM.Abstractions.Base.Global;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
using TaleWorlds.CampaignSystem.ViewModelCollection.KingdomManagement;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace Launcher
{
    // Host screens the module extends, opened as the map's buttons open them (a screen with one Gauntlet
    // layer and its movie), buttons pressed on the open popup or screen, and the settings screen's buttons.
    public partial class Verbs
    {
        private void AddScreenVerbs()
        {
            // The view model is given CloseScreen as its close callback, so closing from the
            // screen itself pops it through the same path.
            Add("kingdom", "kingdom: opens the kingdom-management screen", _ => OpenScreen("KingdomManagement", new KingdomManagementVM(CloseScreen)));
            Add("encyclopedia", "encyclopedia <hero id>: opens the hero's encyclopedia page", a => OpenScreen("EncyclopediaHeroPage", new EncyclopediaHeroPageVM(FindHero(a[0]))));
            Add("press", "press <button id|command>: presses a button of the open popup or screen, e.g. press StorylineWarsButton, press SendRavenButton", a => Press(a[0]));
            Add("close", "close: closes the screen opened over the map", _ => CloseScreen());
            Add("setting", "setting <button name>: presses a button of the settings screen, e.g. setting Storyline Wars", a => PressSetting(string.Join(" ", a)));
        }

        private static void OpenScreen(string movie, ViewModel dataSource)
        {
            RequireCampaign();
            var layer = new GauntletLayer(1) { IsFocusLayer = true };
            var screen = new ScreenBase();
            screen.AddLayer(layer);
            ScreenManager.PushScreen(screen);
            // The screen is pushed and the layer focused before LoadMovie, so the movie loads into
            // a layer that is already on screen and focused.
            ScreenManager.TrySetFocus(layer);
            layer.LoadMovie(movie, dataSource);
        }

        private static void CloseScreen()
        {
            ScreenBase screen = ScreenManager.TopScreen;
            // The exact-type check refuses subclasses, so game screens pushed by the host, such as
            // the map, are never popped here.
            if (screen == null || screen.GetType() != typeof(ScreenBase))
            {
                throw new InvalidOperationException("no screen is open over the map");
            }

            // The layers are copied with ToList before removal, so removing them does not change
            // the collection being walked.
            foreach (ScreenLayer layer in screen.Layers.ToList())
            {
                screen.RemoveLayer(layer);
            }

            ScreenManager.PopScreen();
            Console.WriteLine("[screen] closed");
        }

        // The movies the player can click: the focused layer's first, then the top screen's.
        private static IEnumerable<GauntletMovie> ShownMovies()
        {
            // The focused layer comes first and may also appear among the top screen's layers, so
            // its movies can be tried twice. A null focused layer is dropped by OfType.
            var layers = new List<ScreenLayer> { ScreenManager.FocusedLayer };
            layers.AddRange(ScreenManager.TopScreen?.Layers ?? new ScreenLayer[0]);
            // Each layer's movies are reversed, so the most recently loaded movie is tried first.
            return layers.OfType<GauntletLayer>().SelectMany(l => l.Movies.Reverse()).OfType<GauntletMovie>();
        }

        private static void Press(string button)
        {
            // Any stops at the first movie whose Click returns true, so only one movie receives
            // the press.
            if (!ShownMovies().Any(m => m.Click(button)))
            {
                throw new ArgumentException("no button " + button + " on the open popup or screen");
            }
        }

        // Each settings type of the module shows its buttons on the settings screen.
        private static void PressSetting(string name)
        {
            // Every concrete GlobalSettings type in the assembly of ROT.SubModule is searched, and
            // the first whose PressButton accepts the name ends the search.
            foreach (Type type in typeof(ROT.SubModule).Assembly.GetTypes().Where(t => typeof(GlobalSettings).IsAssignableFrom(t) && !t.IsAbstract))
            {
                // FlattenHierarchy lets a public static Instance declared on a base type be found.
                var settings = (BaseSettings)type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
                if (settings.PressButton(name))
                {
                    Console.WriteLine("[settings] " + settings.DisplayName + ": " + name + " pressed");
                    return;
                }
            }

            throw new ArgumentException("no settings button " + name);
        }
    }
}

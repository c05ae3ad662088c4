// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.Engine.GauntletUI
{
    public class GauntletLayer : ScreenLayer
    {
        private readonly List<IGauntletMovie> _movies = new List<IGauntletMovie>();

        /// <summary>
        /// shouldClear is accepted and ignored.
        /// </summary>
        public GauntletLayer(int localOrder, string categoryId = "GauntletLayer", bool shouldClear = false)
            : base(localOrder, categoryId)
        {
        }

        public IReadOnlyList<IGauntletMovie> Movies => _movies;

        public IGauntletMovie LoadMovie(string movieName, ViewModel dataSource)
        {
            // The host's own prefabs and each module's, from the GUI folder of every module.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules");
            string path = Directory.Exists(folder)
                ? Directory.GetDirectories(folder).Select(module => Path.Combine(module, "GUI")).Where(Directory.Exists)
                    .SelectMany(gui => Directory.GetFiles(gui, movieName + ".xml", SearchOption.AllDirectories)).FirstOrDefault()
                : null;
            if (path == null)
            {
                throw new FileNotFoundException("Movie " + movieName + " could not be found in " + folder + "/*/GUI", movieName + ".xml");
            }
            GauntletMovie movie = GauntletMovie.Load(movieName, dataSource, path);
            _movies.Add(movie);
            return movie;
        }

        public void ReleaseMovie(IGauntletMovie movie)
        {
            _movies.Remove(movie);
        }
    }
}

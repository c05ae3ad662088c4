// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType
    {
        private readonly List<CampaignBehaviorBase> _behaviors = new List<CampaignBehaviorBase>();

        public Campaign()
        {
            Current = this;
            // A new campaign starts with no encounter or battle of the player's.
            Encounters.PlayerEncounter.Current = null;
            MapEvents.MapEvent.PlayerMapEvent = null;
            NewEvents();
            CampaignObjectManager = CampaignObjectManager.TakeLoose();
        }

        public static Campaign Current { get; set; }

        /// <summary>
        /// Both distances are fixed here, while the game works them out from the loaded map.
        /// </summary>
        public static float AverageDistanceBetweenTwoFortifications { get; set; } = 50f;

        public static float MapDiagonal { get; set; } = 1000f;

        public double CurrentTime { get; set; }

        public CampaignTime CampaignStartTime { get; set; } = CampaignTime.Zero;

        public CampaignTimeControlMode TimeControlMode { get; set; } = CampaignTimeControlMode.Stop;

        public bool GameStarted { get; set; }

        public bool IsNight => CampaignTime.Now.CurrentHourInDay < 6f || CampaignTime.Now.CurrentHourInDay >= 20f;

        public GameModels Models { get; private set; } = new GameModels(new object[0]);

        public CampaignObjectManager CampaignObjectManager { get; }

        public QuestManager QuestManager { get; } = new QuestManager();

        public GameMenuManager GameMenuManager { get; private set; } = new GameMenuManager();

        public DefaultSkillLevelingManager SkillLevelingManager { get; } = new DefaultSkillLevelingManager();

        public MenuContext CurrentMenuContext => GameMenuManager.CurrentMenuContext;

        public ConversationManager ConversationManager { get; private set; } = new ConversationManager();

        public ConversationContext CurrentConversationContext { get; set; }

        public IMapScene MapSceneWrapper { get; set; }

        public ICampaignMissionManager CampaignMissionManager { get; set; }

        public MBObjectManager ObjectManager => MBObjectManager.Instance;

        public SaveHandler SaveHandler { get; } = new SaveHandler();

        public IReadOnlyList<CampaignBehaviorBase> CampaignBehaviors => _behaviors;

        public bool ScenesInitialized { get; private set; }

        public MBReadOnlyList<Hero> AliveHeroes => CampaignObjectManager.AliveHeroes;

        public MBReadOnlyList<Hero> DeadOrDisabledHeroes => CampaignObjectManager.DeadOrDisabledHeroes;

        public MBReadOnlyList<Clan> Clans => CampaignObjectManager.Clans;

        public MBReadOnlyList<Kingdom> Kingdoms => CampaignObjectManager.Kingdoms;

        public MBReadOnlyList<IFaction> Factions => CampaignObjectManager.Factions;

        public MBReadOnlyList<Settlement> Settlements => CampaignObjectManager.Settlements;

        public T GetCampaignBehavior<T>()
        {
            return _behaviors.OfType<T>().FirstOrDefault();
        }

        public void StartSession(CampaignGameStarter starter)
        {
            Models = new GameModels(starter.Models);
            _behaviors.Clear();
            _behaviors.AddRange(starter.CampaignBehaviors);
            foreach (CampaignBehaviorBase behavior in _behaviors)
            {
                behavior.RegisterEvents();
            }
            InitializeScenes();
        }

        public Dictionary<string, Dictionary<string, object>> SaveBehaviorData()
        {
            var data = new Dictionary<string, Dictionary<string, object>>();
            foreach (CampaignBehaviorBase behavior in _behaviors)
            {
                var values = new Dictionary<string, object>();
                // Each behaviour's values are kept under its type's full name, and loading fills
                // only the behaviours found under that name.
                behavior.SyncData(new DictionaryDataStore(values, true));
                data[behavior.GetType().FullName] = values;
            }
            return data;
        }

        public void LoadBehaviorData(Dictionary<string, Dictionary<string, object>> data)
        {
            foreach (CampaignBehaviorBase behavior in _behaviors)
            {
                if (data.TryGetValue(behavior.GetType().FullName, out Dictionary<string, object> values))
                {
                    behavior.SyncData(new DictionaryDataStore(values, false));
                }
            }
        }

        // A save loaded into the running world starts a new session, as the host's load does: new campaign
        // events, menus and dialog lines for the new behaviours that StartSession then registers.
        public void NewSession()
        {
            NewEvents();
            GameMenuManager = new GameMenuManager();
            ConversationManager = new ConversationManager();
        }

        private void NewEvents()
        {
            CampaignEvents.Instance = new CampaignEvents();
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(QuestManager, QuestManager.HourlyTick);
            // Each party's AI thinks once an hour, and the party marches.
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, () => MobileParty.All.ToList().ForEach(p =>
            {
                p.Ai.HourlyTick();
                p.HourlyMove();
            }));
        }

        protected void InitializeScenes()
        {
            // Only the flag is set here, while the game loads its scene data at this point.
            ScenesInitialized = true;
        }    }
}

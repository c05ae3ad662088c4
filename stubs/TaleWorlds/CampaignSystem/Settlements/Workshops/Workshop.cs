// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Settlements.Workshops
{
    public class Workshop
    {
        public Workshop(Settlement settlement, string tag)
        {
            Settlement = settlement;
            Tag = tag;
        }

        public Settlement Settlement { get; }

        public string Tag { get; }

        public Hero Owner { get; set; }

        public WorkshopType WorkshopType { get; set; }
    }
}

// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public interface IFaction
    {
        string StringId { get; }

        TextObject Name { get; }

        Hero Leader { get; }

        Banner Banner { get; }

        CultureObject Culture { get; }

        IFaction MapFaction { get; }

        bool IsBanditFaction { get; }

        bool IsEliminated { get; }

        bool IsKingdomFaction { get; }

        bool IsClan { get; }

        List<IFaction> FactionsAtWarWith { get; }

        MBReadOnlyList<Settlement> Settlements { get; }

        bool IsAtWarWith(IFaction other);
    }
}

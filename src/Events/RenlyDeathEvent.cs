/*
 * Scripts Renly Baratheon's death by shadow magic, which hands his holdings and followers to
 * Stannis. From campaign day 120, while both brothers live and their two kingdoms exist,
 * StartEvent shows a warning popup. Fourteen days later, DailyTickEvent checks the same conditions
 * again. If they still hold, it shows a second popup and runs ExecuteRenly, which dissolves
 * Renly's clan and the Stormlands kingdom. The event completes on that tick either way.
 */
using HarmonyLib;
using psai.net;
using ROT.CampaignBehaviors;
using ROT.Misc;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.Events;

internal class RenlyDeathEvent : EventBase
{
    public RenlyDeathEvent()
    {
        Initialize();
    }
    public override void Initialize()
    {
        Title = new TextObject("{=ROTgnVsyL6t}Influence of Melisandre").ToString();
        UpperText = new TextObject("{=ROT8Nn1nRpF}A messenger approaches your party with a look of concern on his face. 'My lord,' he says, 'I have news of great import. It is said that Stannis Baratheon has turned to a Red Priestess of R'hllor for aid in his bid for the Iron Throne.The rumors say that she wields great power and has convinced Stannis to resort to dark magic to defeat his own brother, Renly Baratheon.'").ToString();
        LowerText = new TextObject("{=ROTbGGUyME6}The messenger's words leave you with a sense of unease. You have to make a choice: will you attempt to intervene and put a stop to Stannis' actions, or will you sit back and let the events unfold? The outcome of this conflict may have far-reaching consequences for the Realm.").ToString();
        CancelButtonEnabled = false;
        DoneButtonEnabled = true;
        CancelButtonText = "";
        DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
        BackgroundImage = "event-bg";
        HeaderImage = "melisandre";
    }
    public override bool ConditionsMet()
    {
        if (this.TotalEvents > 0)
        {
            return false;
        }
        // Example: on day 119 this returns false; from day 120 on, the outcome depends on
        // MainCheck.
        if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(120f))
        {
            return false;
        }
        if (MainCheck())
        {
            return true;
        }
        else
        {        
            // A failed check does not retire the event, unlike the Red Wedding, so it is checked
            // again on later calls.
            return false;
        }
    }

    private bool MainCheck()
    {
        return Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.StannisBaratheon)
            && Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RenlyBaratheon)
            && !ROTKingdoms.IsEliminated(ROTKingdoms.Dragonstone)
            && !ROTKingdoms.IsEliminated(ROTKingdoms.Stormlands);
    }

    public override void StartEvent()
    {
        base.StartEvent();
        this.OpenPopup();
        PsaiCore.Instance.StopMusic(true);
        PsaiCore.Instance.PlaySegment(419);
    }
    
    public override void DailyTickEvent()
    {
        // Nothing happens for the first fourteen days after StartEvent.
        if (EventStartTime.ElapsedDaysUntilNow < 14f)
        {
            return;
        }
        // The brothers and kingdoms are checked again, because either side may have died or fallen
        // during the wait.
        if (MainCheck())
        {
			Title = new TextObject("{=renlydeath1}A Shadow's Deed").ToString();
			UpperText = new TextObject("{=renlydeath2}A messenger approaches your party, his face pale and voice trembling. 'My lord, I bear dark tidings,' he stammers. 'Renly Baratheon has been slain in his camp by a shadowy wraith. The whispers claim that the wraith bore the visage of Stannis himself. In the wake of this tragedy, Renly's bannermen have pledged their fealty to Stannis, who now controls Storm's End.").ToString();
			LowerText = new TextObject("{=renlydeath3}The turn of events leaves you pondering your next move. Stannis' newfound power could make him a valuable ally, or it could be used against you should his ambitions go unchecked. Will you hold Stannis accountable for his actions, or join forces with him to seize the opportunities this new alliance may offer?").ToString();
			HeaderImage = "renly-slain";
			OpenPopup();
            ExecuteRenly();
			PsaiCore.Instance.StopMusic(true);
			PsaiCore.Instance.PlaySegment(420);
		}
        // This runs for both outcomes, so the event fires at most once.
        CompleteEvent();
	}
    private static void ExecuteRenly()
    {
        // Storm's End and Dragonstone go to Stannis only if Renly's clan owns them at this moment.
        if (ROTSettlements.StormsEnd.OwnerClan == ROTClans.BaratheonRenly)
        {
            ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.StannisBaratheon, ROTSettlements.StormsEnd);
        }
        if (ROTSettlements.Dragonstone.OwnerClan == ROTClans.BaratheonRenly)
        {
            ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.StannisBaratheon, ROTSettlements.Dragonstone);
        }
        // After the clan is destroyed, reflection on the private _clans list removes it from the
        // campaign's clan collection as well.
        DestroyClanAction.ApplyByClanLeaderDeath(ROTClans.BaratheonRenly);
        var clans = (List<Clan>)AccessTools.Field(typeof(CampaignObjectManager), "_clans").GetValue(Campaign.Current.CampaignObjectManager);
        clans.Remove(ROTClans.BaratheonRenly);
        KillCharacterAction.ApplyByMurder(ROTLords.RenlyBaratheon);
        if (Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.CortnayPenrose))
        {
            KillCharacterAction.ApplyByMurder(ROTLords.CortnayPenrose);
        }
        // Buckler defects to the Westerlands only if it is active, still in the Stormlands and the
        // Westerlands exist.
        if (!ROTClans.IsEliminated(ROTClans.Buckler) && ROTClans.Buckler.Kingdom == ROTKingdoms.Stormlands && !ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
        {
            ChangeKingdomAction.ApplyByJoinToKingdomByDefection(ROTClans.Buckler, ROTKingdoms.Westerlands, true);
        }
        // The snapshot is taken after Buckler may have left. Every remaining clan except Renly's
        // and the player's defects to Dragonstone. Buckler goes too if it is still there because
        // the Westerlands are eliminated.
        foreach (Clan clan in ROTKingdoms.Stormlands.Clans.ToList())
        {
            if (clan != ROTClans.BaratheonRenly && clan != Clan.PlayerClan && (clan != ROTClans.Buckler || ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands)))
            {
                ChangeKingdomAction.ApplyByJoinToKingdomByDefection(clan, ROTKingdoms.Dragonstone, true);
            }
        }
        // The player's clan is left out of the defection loop. If it is still in the Stormlands,
        // it leaves that kingdom through a rebellion.
        if (Hero.MainHero.Clan.Kingdom == ROTKingdoms.Stormlands)
        {
            ChangeKingdomAction.ApplyByLeaveWithRebellionAgainstKingdom(Hero.MainHero.Clan, false);
        }
        // The kingdom has now been emptied of clans. It is destroyed unless it already counts as
        // eliminated.
        if (!ROTKingdoms.IsEliminated(ROTKingdoms.Stormlands))
        {
            DestroyKingdomAction.Apply(ROTKingdoms.Stormlands);
        }
        ROTEvents.OnRenlysDeath();
    }
	public override bool ConditionsHold()
	{
		// Null checks come before the alive checks, so a missing lord makes this return false.
		return ROTLords.StannisBaratheon is not null
			&& Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.StannisBaratheon)
            && ROTLords.RenlyBaratheon is not null
			&& Misc.Extensions.NotDeadOrWhiteWalker(ROTLords.RenlyBaratheon);
	}
}

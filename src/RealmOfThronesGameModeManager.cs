using SandBox;

namespace ROT
{
    /// <summary>
    /// The game manager behind the "Into the Realm" start-menu option: it starts a new sandbox
    /// campaign, now the only way to start one.
    /// </summary>
    public class RealmOfThronesGameModeManager : SandBoxGameManager
    {
    }
}

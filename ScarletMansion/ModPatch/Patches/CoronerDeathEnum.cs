/*
 * The causes of death the mansion reports when a player dies.
 */
namespace ScarletMansion.ModPatch.Patches
{
    public enum CoronerDeathEnum
    {
        Void,
        Knife,
        KnifeFriendlyFire,
        KnifeFeed
    }
}

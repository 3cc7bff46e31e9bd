namespace ScarletMansion.ModPatch.Patches
{
    public static class Assets
    {
        /// <summary>Raised when the mansion kills a player, so a death-cause mod can name the cause.</summary>
        public static ActionList<CoronerParameters> onPlayerDeath = new ActionList<CoronerParameters>();
    }
}

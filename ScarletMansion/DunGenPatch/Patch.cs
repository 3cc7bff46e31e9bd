namespace ScarletMansion.DunGenPatch
{
    public class Patch
    {
        /// <summary>True while the mansion is this round's dungeon.</summary>
        public static bool active;

        /// <summary>A generator seeded by the round's map seed, so every client rolls the same values.</summary>
        public static System.Random CreateSystemRandom()
        {
            return new System.Random(StartOfRound.Instance.randomMapSeed);
        }
    }
}

/*
 * Holds a flag that Initialize sets to true; nothing here clears it.
 */
namespace Alnolin.FootballEntity.Compatibility;

internal static class LCVR_Compatibility
{
    public static bool enabled;

    private static void Initialize()
    {
        enabled = true;
    }
}

// Stand-in for the dungeon generator's IDungeonCompleteReceiver: told once the dungeon is generated.
namespace DunGen
{
    public interface IDungeonCompleteReceiver
    {
        void OnDungeonComplete(Dungeon dungeon);
    }
}

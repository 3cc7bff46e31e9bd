// Stand-in for the game's memory a cave dweller baby keeps of one player.
using GameNetcodeStuff;

public class BabyPlayerMemory
{
    public PlayerControllerB player;
    public float likeMeter;
}

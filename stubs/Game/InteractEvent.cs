// Stand-in for the game's InteractEvent: a serialized event taking the interacting player.
using System;
using GameNetcodeStuff;
using UnityEngine.Events;

[Serializable]
public class InteractEvent : UnityEvent<PlayerControllerB>
{
}

// Stand-in for the game's interface of what the zap gun can shock.
using UnityEngine;

public interface IShockableWithGun
{
    Transform GetShockableTransform();
}

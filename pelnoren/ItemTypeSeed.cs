using UnityEngine;

namespace pelnoren;

/// <summary>
/// Tags a spawned item with a seed string and the identifier of the Harmony instance.
/// </summary>
public class ItemTypeSeed : MonoBehaviour{
    public string seed;
    /// <summary>
    /// Default is read from Plugin.harmony.Id each time a component is created.
    /// </summary>
    public string guid = Plugin.harmony.Id;
}

using UnityEngine;

namespace VacuityTorsanor.Patches;

/// <summary>
/// A cactus of the moon: the cutscene manager dresses it in snow for winter and bare for the desert.
/// </summary>
public class VCCactus : MonoBehaviour
{
    public MeshRenderer cactusRenderer;
    public Material desertMaterial;
    public Material snowyMaterial;

    public void SetCactusMaterial(bool winter)
    {
        cactusRenderer.material = winter ? snowyMaterial : desertMaterial;
    }
}

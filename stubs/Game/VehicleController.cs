// Stand-in for the game's cruiser (the company vehicle): its headlights.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class VehicleController : NetworkBehaviour
{
    public bool headlightsOn;
    public GameObject headlightsContainer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    /// <summary>Turns the headlights on or off.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ToggleHeadlightsLocalClient()
    {
        headlightsOn = !headlightsOn;
        headlightsContainer?.SetActive(headlightsOn);
    }
}

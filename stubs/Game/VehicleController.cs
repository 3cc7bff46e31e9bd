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

    public bool magnetedToShip;
    public Vector3 lastCollisionPosition;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CollectItemsInTruck()
    {
        Collider[] array = Physics.OverlapSphere(base.transform.position, 25f);
        GrabbableObject component = null;
        Debug.Log("Collect items in truck A");
        Debug.Log(string.Format("Collect items in truck B; {0}", array.Length));
        for (int i = 0; i < array.Length; i++)
        {
            component = array[i].gameObject.GetComponent<GrabbableObject>();
            Debug.Log(string.Format("Collect items in truck C; {0}", component != null));
            if (component != null)
            {
                Debug.Log(string.Format("{0}; {1}; {2}", !component.isHeld, !component.isHeldByEnemy, array[i].transform.parent == base.transform));
                if (!component.isHeld && !component.isHeldByEnemy && array[i].transform.parent == base.transform) component.isInShipRoom = magnetedToShip;
            }
        }
        Debug.Log(string.Format("Magneted? : {0}", magnetedToShip));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayCollisionAudio(Vector3 setPosition, int audioType, int setVolume)
    {
        Debug.Log(string.Format("Play collision audio with type {0} A", audioType));
        lastCollisionPosition = setPosition;
    }
}

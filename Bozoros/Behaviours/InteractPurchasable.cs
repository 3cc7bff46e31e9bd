namespace Bozoros.Behaviours;

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A purchasable interact trigger (the balloon stands): interacting pays its price from the group's
/// credits once and raises onPurchase. A price of -1 disables it.
/// </summary>
public class InteractPurchasable : MonoBehaviour
{
    // Set in prefab
    public int price;
    public string hoverTip = "Buy : [PRICE]";
    public UnityEvent onPurchase = new UnityEvent();

    public bool purchased;

    private void Start() {
        if (price == -1) enabled = false;
    }

    public void Interact() {
        Terminal terminal = FindObjectOfType<Terminal>();
        if (!isActiveAndEnabled || purchased || terminal == null || terminal.groupCredits < price) return;

        terminal.groupCredits -= price;
        purchased = true;
        onPurchase.Invoke();
    }
}

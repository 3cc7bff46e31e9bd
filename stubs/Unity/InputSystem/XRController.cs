// Stand-in for the input system's XR namespace (imported by the parts): its XR controller device, with nothing attached.
namespace UnityEngine.InputSystem.XR
{
    public class XRController
    {
    }
}

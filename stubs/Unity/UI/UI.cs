// Stand-in for the engine's UI package (UnityEngine.UI): an image on a canvas, no rendering.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }
}

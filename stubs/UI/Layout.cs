// Stand-in for the engine's UI layout parts (UnityEngine.UI): ContentSizeFitter and CanvasScaler
// are components that keep their enabled flag; LayoutRebuilder has nothing to rebuild because
// layout and drawing are a host part.
namespace UnityEngine.UI
{
    public class ContentSizeFitter : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

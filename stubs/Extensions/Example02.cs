// Stand-in for the UI extensions' scroller example
// (UnityEngine.UI.Extensions.Examples.FancyScrollViewExample02.Example02): a scroller of cells
// whose SetPage selects a page. Nothing is drawn. The asset reports the selected cell through
// its cells' own wiring in the scene; here the stand-in-only event OnPageChanged carries the page
// instead, so that the host can wire it to the project's listener (DialogueSceneSelection.SelectScene).
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.Examples.FancyScrollViewExample02
{
    public class Example02 : MonoBehaviour
    {
        /// <summary>Stand-in only: raised with the page by every SetPage.</summary>
        public UnityEvent<int> OnPageChanged = new UnityEvent<int>();

        public void SetPage(int page)
        {
            OnPageChanged.Invoke(page);
        }
    }
}

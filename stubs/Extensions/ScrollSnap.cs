// Stand-in for the UI extensions' ScrollSnap (UnityEngine.UI.Extensions): a paged scroller whose
// pages are the active children of its content. Nothing is drawn or scrolled: ChangePage raises
// onPageChange with the page (kept inside the pages when there are any) every time, also for the
// page it is already on; listeners skip repeats themselves.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public delegate void PageSnapChange(int page);

        /// <summary>The object whose active children are the pages.</summary>
        public Transform content;

        public event PageSnapChange onPageChange;

        public void ChangePage(int page)
        {
            int pages = PageCount();
            if (pages > 0)
            {
                page = Mathf.Clamp(page, 0, pages - 1);
            }
            onPageChange?.Invoke(page);
        }

        private int PageCount()
        {
            if (content == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Transform child in content)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }
    }
}

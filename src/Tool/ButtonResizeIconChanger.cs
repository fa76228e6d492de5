/*
 * Keeps a full screen button's icon in step with the window state and forwards its clicks as a
 * toggle request. Update polls Screen.fullScreen every frame and swaps the sprite only when the
 * state differs from the last one seen. AddListener must run before clicks do anything, and it
 * falls back to the Button on this object when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    public class ButtonResizeIconChanger : MonoBehaviour
    {
        public Button btnTrigger;

        public Sprite sprFull;
        public Sprite sprMini;

        bool isFullScreen;

        public void AddListener()
        {
            if (this.btnTrigger == null)
            {
                btnTrigger = GetComponent<Button>();
            }
            btnTrigger.onClick.AddListener(OnClick);
        }

        private void Update()
        {
            OnFullScreen(Screen.fullScreen);
        }

        private void OnClick()
        {
            Eventer.OnToggleFullScreen?.Invoke();
        }

        /// <summary>
        /// Swaps the button icon when the full screen state changes
        /// </summary>
        /// <param name="_isFullScreen"></param>
        private void OnFullScreen(bool _isFullScreen)
        {
            // isFullScreen starts false, so a windowed start keeps the button's existing sprite
            // until the state first changes.
            if (this.isFullScreen == _isFullScreen) { return; }
            this.isFullScreen = _isFullScreen;
            btnTrigger.image.sprite = this.isFullScreen ? sprMini : sprFull;
        }

        private void OnDestroy()
        {
            Eventer.OnFullScreen -= OnFullScreen;
            btnTrigger.onClick.RemoveAllListeners();
        }
    }
}

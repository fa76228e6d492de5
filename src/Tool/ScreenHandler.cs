/*
 * Switches the window between native full screen and a windowed size at 80% of the native
 * resolution, and reports each change through Eventer.OnFullScreen. Awake records the sizes from
 * Screen.currentResolution and subscribes to the toggle event. Start wires every
 * ButtonResizeIconChanger in the scene and announces the starting state. isFullscreen is refreshed
 * from Screen.fullScreen every frame, and each setter returns early when the state already
 * matches, so an event is sent only when the mode flips.
 */
using Ixlavio.Variables;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Tool
{
    public class ScreenHandler : MonoBehaviour
    {
        public List<ButtonResizeIconChanger> buttonResizeIconChangers = new List<ButtonResizeIconChanger>();

        private int nativeResolutionWidth;
        private int nativeResolutionHeight;

        private int halfWidth;
        private int halfHeight;

        private int percentWidth;
        private int percentHeight;

        private bool isFullscreen;

        protected void Awake()
        {
            // These sizes are measured once, and later SetResolution calls do not update them.
            Resolution nativeResolution = Screen.currentResolution;
            nativeResolutionWidth = nativeResolution.width;
            nativeResolutionHeight = nativeResolution.height;
            halfWidth = nativeResolution.width / 2;
            halfHeight = nativeResolution.height / 2;

            // Example: 1920x1080 gives 1536x864, and integer division drops any fraction.
            percentWidth = nativeResolution.width * 80 / 100;
            percentHeight = nativeResolution.height * 80 / 100;


            Eventer.OnToggleFullScreen += OnToggleFullScreen;
        }

        private void OnDestroy()
        {
            Eventer.OnToggleFullScreen -= OnToggleFullScreen;
        }

        private void Start()
        {
            // Passing true also finds buttons on inactive objects, so hidden panels get their
            // listener too.
            buttonResizeIconChangers = FindObjectsOfType<ButtonResizeIconChanger>(true).ToList<ButtonResizeIconChanger>();
            foreach (var item in buttonResizeIconChangers)
            {
                item.AddListener();
            }

            isFullscreen = Screen.fullScreen;
            Eventer.OnFullScreen?.Invoke(isFullscreen);
        }


        private void Update()
        {
            isFullscreen = Screen.fullScreen;

            // On desktop builds Escape only leaves full screen. On WebGL it runs the toggle
            // instead, so it can also enter full screen.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    OnToggleFullScreen();
                    return;
                }
                SetPercentScreen();
            }
        }
        private void OnToggleFullScreen()
        {
            if (isFullscreen)
            {
                SetPercentScreen();
                return;
            }
            SetFullScreen();
        }

        /// <summary>
        /// Set screen to percent size for our game
        /// </summary>
        public void SetPercentScreen()
        {
            if (!isFullscreen) { return; }
            isFullscreen = false;

            Screen.SetResolution(
                percentWidth,
                percentHeight,
                isFullscreen
            );
                Eventer.OnFullScreen?.Invoke(isFullscreen);
            
        }

        public void SetFullScreen()
        {
            if (isFullscreen) { return; }
            isFullscreen = true;

            Screen.SetResolution(
                nativeResolutionWidth,
                nativeResolutionHeight,
                isFullscreen//FullScreen mode
            );
            Eventer.OnFullScreen?.Invoke(isFullscreen);
        }

        private void SetHalfScreen()
        {
            if (!isFullscreen) { return; }
            isFullscreen = false;

            Screen.SetResolution(
                halfWidth,
                halfHeight,
                isFullscreen//FullScreen mode
            );
            Eventer.OnFullScreen?.Invoke(isFullscreen);
        }
        

        
    }
}

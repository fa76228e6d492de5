/*
 * Shows the display size and the screen resolution on a label at startup. Number keys 1 to 7 then
 * switch between fixed and current resolutions, each in full screen or windowed mode. Only one key
 * is handled per frame, and keys are checked in order from 1 to 7.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Tool
{
    public class ScreenResolutionController : MonoBehaviour
    {
        public TextMeshProUGUI txt;
        public CanvasScaler canvasScaler;

        private void Awake()
        {
            Debug.Log(Screen.currentResolution);
            // Display.main.systemWidth and systemHeight give the monitor's native size, which can
            // differ from Screen.currentResolution, so both are shown.
            int a = Display.main.systemWidth;
            int b = Display.main.systemHeight;
            Resolution ab = Screen.currentResolution;
            txt.text = "Display size = " + a.ToString() + "x" + b.ToString();
            txt.text += "\nScreen resolution = " + ab.width.ToString() + "x" + ab.height.ToString();
        }

        private void Start()
        {
            Debug.Log(Screen.currentResolution);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                Debug.LogWarning("1");
                Screen.SetResolution(1920, 1080, true);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                Screen.SetResolution(1920, 1080, false);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                // Keys 3 and 4 reuse Screen.currentResolution, which keeps the present size and
                // changes only the full screen flag.
                var resolution = Screen.currentResolution;
                Screen.SetResolution(resolution.width, resolution.height, true);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                var resolution = Screen.currentResolution;
                Screen.SetResolution(resolution.width, resolution.height, false);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                Screen.SetResolution(3840, 2160, true);
            }
            
            else if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                Screen.SetResolution(960, 540, true);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                Screen.SetResolution(960, 540, false);
            }
        }
    }
}

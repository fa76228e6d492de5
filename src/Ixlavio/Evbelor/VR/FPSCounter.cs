/*
 * Shows a frame rate readout on up to two text labels. Update counts frames and adds up unscaled
 * frame time. Once more than half a second has built up, it divides the count by that time, rounds
 * the result and resets both accumulators. It then hands the value to DisplayFPS, which picks the
 * label color by comparing the value with warningLevel.
 */
using System;
using TMPro;
using UnityEngine;


namespace Ixlavio.Evbelor.VR
{
    public class FPSCounter : MonoBehaviour
    {
        public GameObject panel;
        public TextMeshProUGUI txt;
        public TextMeshProUGUI txtHand;
        public float warningLevel = 60;
        public int samples = 100;

        public int count;
        public float totalTime = 0;

        private int frameCount;
        private float elapsedTime;

        public void Start()
        {
            count = samples;
            totalTime = 0;
        }

        void Update()
        {
            frameCount++;
            // Unscaled time keeps the reading independent of Time.timeScale, so slowing or pausing
            // game time does not change it.
            elapsedTime += Time.unscaledDeltaTime;

            if (elapsedTime > 0.5f)
            {
                // Example: 31 frames over 0.52 s gives 59.6, which rounds to 60.
                var fps = System.Math.Round(frameCount / elapsedTime);
                frameCount = 0;
                elapsedTime = 0f;
                DisplayFPS((float)fps);
            }
        }
        private void DisplayFPS(float val)
        {
            if (txt)
            {
                // Only values strictly below warningLevel get the warning color, so a value equal
                // to it shows in the normal color.
                if (val < warningLevel)
                {
                    txt.text = "<color=#e53e3e>FPS: " + Mathf.Round(val).ToString() + "</color>";
                }
                else
                {
                    txt.text = "<color=#3de6af>FPS: " + Mathf.Round(val).ToString() + "</color>";
                }
            }
            if (txtHand)
            {
                if (val < warningLevel)
                {
                    txtHand.text = "<color=#e53e3e>" + "FPS: " + Mathf.Round(val).ToString() + "</color>";
                    return;
                }
                txtHand.text = "<color=#3de6af>" + "FPS: " + Mathf.Round(val).ToString() + "</color>";
            }
        }
    }
}

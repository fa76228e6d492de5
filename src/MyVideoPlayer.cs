using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Seeks a video with a knob on a bar: Knob forwards press, drag and release. While not dragged,
/// the knob follows the video's time.
/// </summary>
public class MyVideoPlayer : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public Transform knob;
    public Transform barStart;
    public Transform barEnd;

    private bool isDragging;
    private bool wasPlaying;

    /// <summary>
    /// Video length in seconds (frameCount / frameRate); 0 until the video is prepared.
    /// </summary>
    private double Length
    {
        get
        {
            if (videoPlayer == null || videoPlayer.frameRate <= 0) return 0;
            return videoPlayer.frameCount / (double)videoPlayer.frameRate;
        }
    }

    public void KnobOnPressDown()
    {
        isDragging = true;
        wasPlaying = videoPlayer.isPlaying;
        videoPlayer.Pause();
    }

    /// <summary>
    /// The knob goes to the mouse's place on the bar (clamped to its ends) and the video to the
    /// same fraction of its length.
    /// </summary>
    public void KnobOnDrag()
    {
        float fraction = MouseFractionOnBar();
        MoveKnob(fraction);
        videoPlayer.time = fraction * Length;
    }

    public void KnobOnRelease()
    {
        isDragging = false;
        if (wasPlaying)
        {
            videoPlayer.Play();
        }
        wasPlaying = false;
    }

    void Update()
    {
        if (isDragging) return;

        double length = Length;
        if (length <= 0) return;

        MoveKnob((float)(videoPlayer.time / length));
    }

    private void MoveKnob(float fraction)
    {
        knob.position = Vector3.Lerp(barStart.position, barEnd.position, Mathf.Clamp01(fraction));
    }

    /// <summary>
    /// The mouse x between the bar's ends, 0 at barStart and 1 at barEnd, clamped. The bar's
    /// ends are screen points, as the transforms of an overlay canvas are.
    /// </summary>
    private float MouseFractionOnBar()
    {
        return Mathf.InverseLerp(barStart.position.x, barEnd.position.x, Input.mousePosition.x);
    }
}

using UnityEngine;


/// <summary>
/// Forwards mouse press, drag and release to MyVideoPlayer. Unity only sends OnMouse events if this
/// object has a collider.
/// </summary>
public class Knob : MonoBehaviour
{
    public GameObject videoPlayer;
    private MyVideoPlayer videoPlayerScript;

    // Start is called before the first frame update
    void Start()
    {
        // videoPlayer must carry MyVideoPlayer, or every mouse handler below throws.
        videoPlayerScript = videoPlayer.GetComponent<MyVideoPlayer>();
    }

    void OnMouseDown()
    {
        // updates the positionTime manually
        // this needs to be called first because the script
        // will/should pause (if is playing) the video and stop updating the positionTime
        // and the time needs to be updated before we can save it
        videoPlayerScript.KnobOnPressDown();
    }

    void OnMouseUp()
    {
        // Release is forwarded with no other work done here.
        videoPlayerScript.KnobOnRelease();
    }


    void OnMouseDrag()
    {
        // updates the postionTime according to user interaction
        videoPlayerScript.KnobOnDrag();
    }
}

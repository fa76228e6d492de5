using UnityEngine;

/// <summary>
/// Sits on each kid and drives its Animator: the body state (by the Animation names), the face
/// (an integer and a weight), talking and the turn triggers.
/// </summary>
public class AnimatorController : MonoBehaviour
{
    /// <summary>
    /// The kids. CharacterData.ID of each is its index here; Character.IsGirl reads the names
    /// starting with GIRL.
    /// </summary>
    public enum Character
    {
        BOY_1,
        BOY_2,
        GIRL_1,
        GIRL_2
    }

    /// <summary>
    /// Body states, named as the animator's states. Same names and order as
    /// ToolDialogueCreation.AnimationBody (and EnumsHolder.AnimationBody), which are bridged to this
    /// enum by name.
    /// </summary>
    public enum Animation
    {
        IDLE_1,
        IDLE_2,
        IDLE_3,
        IDLE_HAPPY,
        IDLE_SAD,
        IDLE_ANGRY,
        IDLE_TIRED,
        IDLE_AFRAID,
        IDLE_EMBARRASED,
        LAUGH,
        CLAP,
        VICTORY_1,
        VICTORY_2,
        CRY,
        SCREAM,
        DEFEAT_1,
        DEFEAT_2,
        SNEEZE,
        WAVE,
        SALUTE_1,
        SALUTE_2,
        TELL_OFF,
        SIT_IDLE_1,
        SIT_IDLE_2
    }

    /// <summary>
    /// Same names and order as ToolDialogueCreation.FacialExpression.
    /// </summary>
    public enum FacialExpression
    {
        NEUTRAL,
        HAPPY,
        SAD,
        ANGRY,
        AMAZED,
        DISGUST,
        NUMB
    }

    // Animator parameters.
    public const string PARAM_TALK = "talk";
    public const string PARAM_FACE = "face";
    public const string PARAM_FACE_WEIGHT = "faceWeight";
    public const string PARAM_TURN_LEFT = "turnLeft";
    public const string PARAM_TURN_RIGHT = "turnRight";
    /// <summary>
    /// The animator layer of the face states; layer 0 is the body.
    /// </summary>
    public const int FACE_LAYER = 1;

    public Animator animator;

    [Space]
    /// <summary>
    /// Seconds of the cross fade back to idle.
    /// </summary>
    public float idleCrossFade = 0.25f;

    /// <summary>
    /// Character.Awake resets the animator before this component's own Awake may have run, so the
    /// animator is looked up on first use when the inspector left it empty.
    /// </summary>
    Animator Anim
    {
        get
        {
            if (!animator)
            {
                animator = GetComponentInChildren<Animator>(true);
            }
            return animator;
        }
    }

    public void EnableTalking(bool talk)
    {
        if (!Anim) return;
        Anim.SetBool(PARAM_TALK, talk);
    }

    /// <summary>
    /// Plays the body state at once.
    /// </summary>
    public void ChangeBaseAnimation(Animation animation)
    {
        ChangeBaseAnimation(animation, false, 0f);
    }

    /// <summary>
    /// Cross fades into the body state over crossfade seconds.
    /// </summary>
    public void ChangeBaseAnimation(Animation animation, float crossfade)
    {
        ChangeBaseAnimation(animation, true, crossfade);
    }

    /// <summary>
    /// With useCrossFade the body state is cross faded over crossfade seconds, otherwise played at
    /// once.
    /// </summary>
    public void ChangeBaseAnimation(Animation animation, bool useCrossFade, float crossfade)
    {
        if (!Anim) return;

        if (useCrossFade)
        {
            Anim.CrossFade(animation.ToString(), crossfade);
        }
        else
        {
            Anim.Play(animation.ToString());
        }
    }

    /// <summary>
    /// Plays the face state on the face layer and keeps its index in the integer parameter.
    /// </summary>
    public void ChangeFacialExpression(FacialExpression facialExpression)
    {
        if (!Anim) return;
        Anim.SetInteger(PARAM_FACE, (int)facialExpression);
        Anim.Play(facialExpression.ToString(), FACE_LAYER);
    }

    /// <summary>
    /// How strongly the face shows, 0 to 1: the face layer's weight, kept in the float parameter
    /// too.
    /// </summary>
    public void ApplyFacialWeight(float weight)
    {
        if (!Anim) return;
        weight = Mathf.Clamp01(weight);
        Anim.SetFloat(PARAM_FACE_WEIGHT, weight);
        Anim.SetLayerWeight(FACE_LAYER, weight);
    }

    /// <summary>
    /// Idle body, neutral face with no weight, not talking.
    /// </summary>
    public void ResetStates()
    {
        EnableTalking(false);
        ChangeFacialExpression(FacialExpression.NEUTRAL);
        ApplyFacialWeight(0f);
        SetIdle();
    }

    public void TurnLeft()
    {
        if (!Anim) return;
        Anim.SetTrigger(PARAM_TURN_LEFT);
    }

    public void TurnRight()
    {
        if (!Anim) return;
        Anim.SetTrigger(PARAM_TURN_RIGHT);
    }

    /// <summary>
    /// Back to the first idle state (after a turn, or on a reset).
    /// </summary>
    public void SetIdle()
    {
        ChangeBaseAnimation(Animation.IDLE_1, idleCrossFade);
    }
}

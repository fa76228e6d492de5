/*
 * A Unity component that runs one scene character through spoken lines. SpeakAtaka stores a line's
 * body animation, facial expression and weight, then passes the text to SetDialogue. SetDialogue
 * either clears everything on empty text or picks a look target, and LookAtTarget tweens the turn
 * before calling TalkDialogue. TalkDialogue shows a talking or thinking bubble, drives the
 * AnimatorController and schedules StopTalking on a word-count timer. Awake records the starting
 * pose and resets, and Update keeps the bubble's yaw tied to the camera.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EvvoRio.BestFit.Extens;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Roles
/// </summary>
public class Character : MonoBehaviour
{
    public CharacterData characterData;
    public AnimatorController animatorController;

    [Space]
    [Header("Dialogue Box")]
    public bool lookAtCamera;
    public Transform cameraToLook;

    [SerializeField] private GameObject dialogueBox;
    [SerializeField] private GameObject talkingImage;
    [SerializeField] private GameObject thinkingImage;

    [SerializeField] private TMP_Text dialogueText;
    public RectTransform rectBubble;

    /// <summary>
    /// Seconds per word used by TextDuration to decide how long the talking animation runs.
    /// </summary>
    private float READING_TIME_PER_WORD = .45F;

    /// <summary>
    /// Cached in Awake; ResetState re-caches it if it is called before Awake has run.
    /// </summary>
    private Transform m_transform;
    /// <summary>
    /// Both initial values are captured once in Awake, and the Reset methods return to them.
    /// </summary>
    private Vector3 initialRotation;
    /// <summary>
    /// Set only through SetPlaybackRotation and restored by ResetToPlaybackRotation.
    /// </summary>
    private Vector3 playbackRotation;
    private Vector3 initialPosition;
    private Vector3 rotKid;

    /// <summary>
    /// Last target turned toward; LookAtTarget skips the turn when asked for the same one again,
    /// and an empty line clears it.
    /// </summary>
    public Transform targetToLook;
    /// <summary>
    /// Set in LookAtTarget from the look direction, with its x and z components zeroed so that only
    /// y and w remain.
    /// </summary>
    public Quaternion targetRotation;

    // From Dialogue Panel
    private int ataka_animation;
    private int facial_expression;
    private float facial_expression_weight;
    private bool isThinking;
    private string ataka_text;
    #region ID And NAME
    public int GetID => characterData.ID;
    public string GetName()
    {
        return LocalizationManager.Instance.GetTermText(characterData.nameLocaleKey);
    }
    public bool IsGirl()
    {
        // True when the enum name, upper-cased, starts with "GIRL".
        return characterData.character.ToString().ToUpper().StartsWith("GIRL");
    }
    #endregion
    #region TRANSFORM

    public void SetPlaybackRotation(Vector3 rot)
    {
        this.playbackRotation = rot;
        // Applies the rotation at once as well as storing it for later resets.
        m_transform.localEulerAngles = rot;
    }

    [ContextMenu("ResetToPlaybackRotation")]
    public void ResetToPlaybackRotation()
    {
        m_transform.localEulerAngles = playbackRotation;
    }

    [ContextMenu("ResetToInitialRotation")]
    public void ResetToInitialRotation()
    {
        m_transform.localEulerAngles = initialRotation;
    }

    [ContextMenu("ResetToInitialPosition")]
    public void ResetToInitialPosition()
    {
        SetPosition(initialPosition);
    }

    public void SetPosition(Vector3 pos)
    {
        m_transform.position = pos;
    }
    #endregion
    #region INIT
    private void Awake()
    {
        m_transform = transform;
        initialRotation = m_transform.localEulerAngles;
        initialPosition = m_transform.position;

        // Must come after the initial pose is recorded, since ResetState restores that pose.
        ResetState();

        if (lookAtCamera && cameraToLook == null && Camera.main)
        {
            cameraToLook = Camera.main.transform; // default value (to show in inspector)
        }
    }

    private void Start()
    {
        DOTween.Init();
        // Collects every Character in the scene, inactive ones included; SetDialogue resolves look
        // targets by ID from this list.
        characterDataList = FindObjectsOfType<Character>(true).ToList();
        // Replaces any inspector value with the parent of the dialogue text, the rect resized by
        // TalkDialogue.
        rectBubble = dialogueText.transform.parent.GetComponent<RectTransform>();
    }
    #endregion



    private void Update()
    {
        if (!lookAtCamera || cameraToLook == null) return;
        if (dialogueBox)
        {
            // The bubble keeps only the camera's yaw, negated, with pitch and roll zeroed.
            rotKid = cameraToLook.eulerAngles;
            rotKid.y = -rotKid.y;
            rotKid.x = 0;
            rotKid.z = 0;
            dialogueBox.transform.eulerAngles = rotKid;
        }
    }

    [Space]
    public List<Character> characterDataList = new List<Character>();
    public void SpeakLine(LineData lineData)
    {

    }

    public void SpeakAtaka(jAtaka ataka)
    {

        ataka_animation = ataka.body_animation;
        facial_expression = ataka.facial_expression;
        facial_expression_weight = ataka.facial_expression_weight;
        // The alternative flag selects the thinking bubble, and lookAtTargetId chooses whom to
        // face first.
        SetDialogue(ataka.ataka_text, ataka.isAlternative, ataka.lookAtTargetId);




    }

    public void SetDialogue(string _text, bool _isThinking = false, int _lookDirectionId = -1)
    {
        // Drops a pending StopTalking from the previous line so it cannot end this one early.
        CancelInvoke();
        if (string.IsNullOrEmpty(_text))
        {
            ataka_animation = 0;
            facial_expression = 0;
            facial_expression_weight = 0;
            targetToLook = null;
            // A turn still running would end by showing the cleared bubble.
            m_transform.DOKill();
            ataka_text = string.Empty;
            isThinking = false;
            dialogueText.text = string.Empty;
            dialogueBox.SetActive(false);
            animatorController.EnableTalking(false);
            animatorController.ResetStates();
            return;
        }
        ataka_text = _text;
        isThinking = _isThinking;

        // Ids of 0 or below speak without turning; 1 faces the scene's LookAtTarget object; 2 and
        // up pick a character position, with 2 giving index 0.
        if (_lookDirectionId <= 0)
        {
            TalkDialogue();
        }
        else
        {
            bool isVR = LocalizationManager.Instance.AppMode == EnumsHolder.AppMode.VR;

            Transform lookTarget;

            // Lookt at the center of the shoot
            if (_lookDirectionId.Equals(1))
            {
                lookTarget = FindObjectOfType<LookAtTarget>(true).transform;
                LookAtTarget(lookTarget);
                return;
            }

            // Look at the kid
            int index = _lookDirectionId - 2;

            if (index < 0)
            {
                return;
            }

            Scenario currentScenario = null;

            if (isVR)
            {
                var vrScenario = FindObjectOfType<VRLoadJsonFile>(true);
                if (vrScenario != null)
                {
                    currentScenario = vrScenario.GetCurrentScenario;
                }
            }
            else
            {
                currentScenario = ToolScenarioCreationHolder.Instance.GetCurrentScenario;
            }


            if (currentScenario != null)
            {
                List<jCharacterPosition> sortedPosition = currentScenario.dialogue.characters_positions.ToList();
                // Sorted by scene_position, ascending.
                sortedPosition.Sort((p1, p2) => p1.scene_position.CompareTo(p2.scene_position));


                // Moves the third entry to the front: A,B,C,D becomes C,A,B,C,D after the insert
                // and C,A,B,D after removing index 3, so id 2 faces the third-lowest position.
                if (sortedPosition.Count > 2)
                {
                    sortedPosition.Insert(0, sortedPosition[2]);
                    sortedPosition.RemoveAt(3);
                }

                // The index must be below the number of positions.
                jCharacterPosition kid = sortedPosition[index];


                if (Application.isEditor) Debug.LogWarning("LOOK AT jCharacterPosition " + index);
                if (kid != null)
                {
                    int kid_id = kid.character_id;
                    // Matches the position's character_id against the characters gathered in
                    // Start.
                    Character child = characterDataList.Find(b => b.GetID.Equals(kid_id));
                    if (Application.isEditor && child != null) Debug.LogWarning("LOOK AT =  " + child.GetName());

                    // Only this path goes on to LookAtTarget and the bubble; with no matching
                    // character the line is not displayed.
                    if (child != null)
                    {
                        LookAtTarget(child.transform);
                    }
                }
                else
                {
                    Debug.LogWarning("KID IS NULL");
                }

            }
            else
            {
                Debug.LogWarning("SCENARIO IS NULL");
            }

        }


    }

    private void TalkDialogue()
    {
        talkingImage.SetActive(!isThinking);
        thinkingImage.SetActive(isThinking);
        dialogueText.text = $"{ataka_text}";
        dialogueBox.SetActive(true);

        animatorController.EnableTalking(true);

        // The stored int is cast to the enum and its name converted with AsBodyAnimEnum, so the
        // values map across by name.
        EnumsHolder.AnimationBody animationBody = (EnumsHolder.AnimationBody)ataka_animation;

        animatorController.ChangeBaseAnimation(animationBody.ToString().AsBodyAnimEnum(), true, 0.3f);

        EnumsHolder.FacialExpression facialExpression = (EnumsHolder.FacialExpression)facial_expression;

        animatorController.ChangeFacialExpression(facialExpression.ToString().AsFacialAnimEnum());

        animatorController.ApplyFacialWeight(facial_expression_weight);

        // Resizes the bubble to fit the new text before it is seen.
        rectBubble.ForceRebuildLayout(); // refresh the container size and position    

        // StopTalking is called by name, so renaming it breaks this call. Example: "Hello there
        // friend" has 3 words, giving (3+2)*0.45 = 2.25 seconds.
        Invoke("StopTalking", TextDuration(ataka_text));
    }

    /// <summary>
    /// Rebuilds the bubble layout every 0.05 seconds for about 0.3 seconds.
    /// </summary>
    IEnumerator RefreshText()
    {
        float timeOut = .3f;
        while (timeOut > 0)
        {
            yield return new WaitForSeconds(.05F);
            rectBubble.ForceRebuildLayout();
            timeOut -= .05f;
        }
    }

    [ContextMenu("Look Camera")]
    public void LookAtTarget(Transform lookTarget)
    {

        // A null target, or the character itself, means speaking without turning.
        if (lookTarget == null || lookTarget.Equals(m_transform))
        {
            TalkDialogue();
            return;
        }

        // Already facing this target, so speak straight away.
        if (targetToLook != null) if (targetToLook.Equals(lookTarget) || targetToLook.Equals(m_transform))
            {
                TalkDialogue();
                return;
            }

        targetToLook = lookTarget;
        Vector3 currentRot = m_transform.localEulerAngles;

        Vector3 dir = (lookTarget.position - m_transform.position).normalized;
        targetRotation = Quaternion.LookRotation(dir);
        targetRotation.x = 0;
        targetRotation.z = 0;

        // The turn the short way round, in degrees between -180 and 180; below 0 is a turn left.
        float rotAngle = Mathf.DeltaAngle(currentRot.y, targetRotation.eulerAngles.y);
        // The sign picks the turn animation and the size sets the duration.
        float rotAmount = Mathf.Abs(rotAngle);
        if (rotAngle < 0)
        {
            animatorController.TurnLeft();
        }
        else
        {
            animatorController.TurnRight();
        }


        // One second per 100 degrees: a 90 degree turn takes 0.9 seconds, while a 10 degree turn
        // would take 0.1 and is raised to the 0.25 floor.
        float rotTime = rotAmount / 100F;
        if (rotTime < 0.25f)
        {
            rotTime = 0.25f;
        }

        if (Application.isEditor) Debug.Log("rotTime = " + rotTime);

        // The bubble appears only when the turn ends; the DOKill in the empty-line branch of
        // SetDialogue stops this callback.
        m_transform.DOLocalRotateQuaternion(targetRotation, rotTime).OnComplete(() =>
        {
            TalkDialogue();
        });
    }

    [ContextMenu("Look Left")]
    public void LookLeft()
    {
        // DeltaAngle maps the 0-360 yaw into -180..180, so 300 becomes -60 and blocks a further
        // left turn past -50.
        if (Mathf.DeltaAngle(0, m_transform.localEulerAngles.y) <= -50)
        {
            return;
        }

        // Turns 100 degrees over 1.2 seconds, then StopTurning returns the animator to idle.
        StartCoroutine(RotateMe(-100, 1.2F, StopTurning));
        animatorController.TurnLeft();
    }

    [ContextMenu("Look Right")]
    public void LookRight()
    {
        if (Mathf.DeltaAngle(0, m_transform.localEulerAngles.y) >= 50)
        {
            return;
        }
        StartCoroutine(RotateMe(100, 1.2F, StopTurning));
        animatorController.TurnRight();
    }

    IEnumerator RotateMe(float val, float duration, System.Action OnComplete)
    {

        // Works on world rotation, adding val degrees of yaw to the current orientation.
        Quaternion from = m_transform.rotation;
        Quaternion to = m_transform.rotation;

        to *= Quaternion.Euler(Vector3.up * val);



        float elapsed = 0.0F;

        while (elapsed < duration)
        {
            m_transform.rotation = Quaternion.Slerp(from, to, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop ends before the blend factor reaches 1, so the final rotation is set exactly
        // here.
        m_transform.rotation = to;

        OnComplete?.Invoke();
    }

    void RotateToTarget(Transform target)
    {
        if (target == null)
        {
            return;
        }

        Vector3 lookAtRot = m_transform.localEulerAngles;
        // Copies the target's own local yaw rather than turning toward its position.
        lookAtRot.y = target.localEulerAngles.y;
        m_transform.DOLocalRotate(lookAtRot, 1.2F);
    }

    void StopTurning()
    {
        animatorController.SetIdle();
    }



    public float TextDuration(string _text)
    {
        return ((_text.Split(' ').Length + 2) * READING_TIME_PER_WORD);// (Word count + 2) * Reading time per word.
    }

    /// <summary>
    /// Only turns off the talking animation; the bubble stays visible until the next SetDialogue.
    /// </summary>
    public void StopTalking()
    {
        animatorController.EnableTalking(false);
    }

    public void ResetState()
    {
        if (!m_transform)
        {
            m_transform = transform;
        }

        // An empty line hides the bubble and clears the stored line state before the animator and
        // pose are reset.
        SetDialogue(null);
        animatorController.ResetStates();
        ResetToInitialRotation();
        ResetToInitialPosition();
    }

}

namespace EnumsHolder
{
    /// <summary>
    /// The seven languages of the tool (PanelLanguage); LocalizationManager maps them to the
    /// codes gr, en, tr, fr, pt, es, de.
    /// </summary>
    public enum Language
    {
        GREEK,
        ENGLISH,
        TURKISH,
        FRENCH,
        PORTUGUESE,
        SPANISH,
        GERMAN
    }

    /// <summary>
    /// Which application the scene belongs to: the authoring tool or the VR player.
    /// </summary>
    public enum AppMode
    {
        TOOL,
        VR
    }

    public enum AudioFileMode
    {
        SOUND,
        VOICE
    }

    /// <summary>
    /// What a phrase dropdown sets: body animation, facial expression or look target.
    /// </summary>
    public enum DropMode
    {
        BODY,
        FACE,
        LOOK
    }

    /// <summary>
    /// Stored as a number in the scenario JSON (MAIN = 0).
    /// </summary>
    public enum DialogueNodeType
    {
        MAIN,
        ALTERNATIVE
    }

    public enum ToolState
    {
        EDITING,
        PLAYBACK
    }

    public enum DialogueViewType
    {
        STORY,
        PER_KID
    }

    /// <summary>
    /// Same names in the same order as ToolDialogueCreation.AnimationBody: a phrase stores the
    /// index (body_animation), and the name is bridged to AnimatorController.Animation.
    /// </summary>
    public enum AnimationBody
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
    /// Same names in the same order as ToolDialogueCreation.FacialExpression (stored as the
    /// phrase's facial_expression index).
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
}

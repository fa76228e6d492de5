/*
 * Plays voice lines and sound effects on two AudioSources and loads their clips through
 * FileLoadManager. A phrase start event triggers PlayVoice, while a phrase end or a dialogue stop
 * halts the voice and rewinds it. Each Play call records the requested name and passes a callback.
 * The clip is assigned and played only when it arrives non-null, so a failed load leaves the
 * source as it was.
 */
using UnityEngine;


namespace Tool
{
    public class SoundManager : Singleton<SoundManager>
    {
        [SerializeField]
        private string voiceClipName;
        [SerializeField]
        private string soundClipName;
        [Space()]
        public AudioSource sourceVoice;
        public AudioSource sourceSound;

        bool isVoicePlaying;

        #region Singleton

        protected SoundManager() { }

        #endregion

        private void Start()
        {
            // These flags are set in code, so the voice source neither loops nor starts on its
            // own, whatever the inspector holds.
            sourceVoice.loop = false;
            sourceVoice.playOnAwake = false;
        }

        /// <summary>
        /// Handlers are added on enable and removed on disable, so re-enabling the object
        /// subscribes them again.
        /// </summary>
        void OnEnable()
        {
            Eventer.OnPhraseStarted += PlayVoice;
            Eventer.OnPhraseEnded += OnPhraseEnded;
            Eventer.OnDialogueStop += StopVoice;
        }

        void OnDisable()
        {
            Eventer.OnPhraseStarted -= PlayVoice;
            Eventer.OnPhraseEnded -= OnPhraseEnded;
            Eventer.OnDialogueStop -= StopVoice;
        }

        #region VOICE AUDIO

        public void PlayVoice(string filename, string foldername)
        {
            this.voiceClipName = filename;
            if (Application.isEditor)
            {
                Debug.LogWarning(this.voiceClipName);
            }
            // The default fromResources argument applies, so voices load only from Resources, and
            // a missing clip never calls back.
            FileLoadManager.GetAudioClip(
                this,
                EnumsHolder.AudioFileMode.VOICE,
                filename,
                foldername,
                OnVoiceClipLoaded
                );
        }

        /// <summary>
        /// Both phrase arguments are ignored, so any phrase end stops the current voice.
        /// </summary>
        private void OnPhraseEnded(string phrase, string b)
        {
            StopVoice();
        }
        private void StopVoice()
        {
            isVoicePlaying = false;
            sourceVoice.Stop();
            sourceVoice.time = 0;
        }

        private void OnVoiceClipLoaded(AudioClip clip)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning(this.voiceClipName);
            }
            if (clip == null) { return; }
            sourceVoice.clip = clip;
            sourceVoice.Play();
        }
        #endregion

        #region SFX AUDIO

        public void PlaySound(string filename)
        {
            this.soundClipName = filename;
            FileLoadManager.GetAudioClip(
                this,
                EnumsHolder.AudioFileMode.SOUND,
                filename,
                "",
                OnAudioClipLoaded
                );
        }

        private void OnAudioClipLoaded(AudioClip clip)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning(this.soundClipName);
            }
            if (clip == null) { return; }
            sourceSound.clip = clip;
            sourceSound.Play();
        }
        #endregion
    }
}

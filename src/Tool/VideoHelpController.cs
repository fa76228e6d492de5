/*
 * Shows a help video in a fading panel with play, pause and a seek slider. The source is a URL or
 * a clip picked by the selected language; it is set at Start and again on each language change
 * while the object is enabled. The slider works in seconds: its maximum is set once the player is
 * prepared, Update advances it during playback unless the user is dragging, and the drag handlers
 * pause, seek and resume. Opening and closing both stop and rewind the video and clear the render
 * texture.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Tool
{
    public class VideoHelpController : MonoBehaviour
    {
        public Button btnHelpShow;
        public Button btnCloseHelp;
        public Button btnPlay;
        public Button btnPause;
        public Slider sliderVideoBarDuration;
        [Space]
        public CanvasGroup background;
        public VideoPlayer videoplayer;
        public RenderTexture renderTexture;

        /// <summary>
        /// Chooses between the URL fields and the clip fields in SetupVideoSource.
        /// </summary>
        public bool useURL = true;
        readonly string urlGreek = "https://media.example/videos/Demo_video_gr_v3.mp4";
        readonly string urlEnglish = "https://media.example/videos/Demo_video_gr_v3.mp4";
        public VideoClip clipGREEK;
        public VideoClip clipENGLISH;

        /// <summary>
        /// True while the user drags the slider, so Update does not overwrite the dragged value.
        /// </summary>
        private bool sliderTouched = false;

        private void Start()
        {
            DOTween.Init();

            btnHelpShow.onClick.AddListener(FadeIn);
            btnCloseHelp.onClick.AddListener(FadeOut);

            btnPlay.onClick.AddListener(PlayVideo);
            btnPause.onClick.AddListener(PauseVideo);

            // Playback starts only through PlayVideo.
            videoplayer.playOnAwake = false;
            videoplayer.prepareCompleted += OnVideoplayerPrepareCompleted;
            videoplayer.loopPointReached += Videoplayer_loopPointReached;

            SetupVideoSource();
        }

        private void OnEnable()
        {
            Eventer.OnLanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// The play and pause buttons are swapped, so only one of them is visible at a time.
        /// </summary>
        private void PlayVideo()
        {
            videoplayer.Play();

            btnPause.gameObject.SetActive(true);
            btnPlay.gameObject.SetActive(false);
        }

        private void PauseVideo()
        {
            videoplayer.Pause();

            btnPause.gameObject.SetActive(false);
            btnPlay.gameObject.SetActive(true);
        }

        private void StopVideo()
        {
            btnPause.gameObject.SetActive(false);
            btnPlay.gameObject.SetActive(true);

            videoplayer.Stop();
            videoplayer.time = 0;
            videoplayer.frame = 0;
            // Frame 0 divided by the frame rate gives 0 seconds, which puts the slider back at its
            // start.
            sliderVideoBarDuration.value = videoplayer.frame / videoplayer.frameRate;
            ClearOutRenderTexture();
        }

        private void Videoplayer_loopPointReached(VideoPlayer source)
        {
            StopVideo();
        }

        /// <summary>
        /// Skipped while the user is dragging, before the frame count is known, and whenever the
        /// player is not playing. For example, frame 150 at 30 fps puts the slider at 5 seconds.
        /// </summary>
        void Update()
        {
            if (sliderTouched)
                return;

            if (videoplayer.frameCount <= 0)
                return;

            if (videoplayer.isPlaying && videoplayer.isPrepared)
                sliderVideoBarDuration.value = videoplayer.frame / videoplayer.frameRate;
        }

        /// <summary>
        /// The three drag methods are public and not subscribed in this class.
        /// </summary>
        public void OnDragSliderStart()
        {
            sliderTouched = true;
            PauseVideo();
        }

        public void OnDragSliderEnd()
        {
            sliderTouched = false;

            // The slider value is in seconds, so it is used directly as the seek time.
            videoplayer.time = sliderVideoBarDuration.value;
            PlayVideo();
        }

        public void OnDragSliderHold()
        {
            // Converts seconds to a frame, truncating: 2.5 s at 30 fps gives frame 75.
            videoplayer.frame = (long)(sliderVideoBarDuration.value * videoplayer.frameRate);
        }

        private void OnVideoplayerPrepareCompleted(VideoPlayer player)
        {
            // The duration in seconds is the frame count divided by the frame rate; for example,
            // 900 frames at 30 fps gives a slider maximum of 30.
            double videoDuration = (float)player.frameCount / player.frameRate;

            sliderVideoBarDuration.minValue = 0;
            sliderVideoBarDuration.maxValue = (float)videoDuration;
        }

        /// <summary>
        /// Greek selects the Greek source, and any other language selects the English one.
        /// </summary>
        private void SetupVideoSource()
        {
            if (useURL)
            {
                videoplayer.source = VideoSource.Url;
                videoplayer.url = (LocalizationManager.Instance.SelectedLanguage == EnumsHolder.Language.GREEK) ? urlGreek : urlEnglish;
            }
            else
            {
                videoplayer.source = VideoSource.VideoClip;
                videoplayer.clip = (LocalizationManager.Instance.SelectedLanguage == EnumsHolder.Language.GREEK) ? clipGREEK : clipENGLISH;
            }
        }

        private void OnDisable()
        {
            // Subscribed again on enable, so a re-enabled object still follows language changes.
            Eventer.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            SetupVideoSource();
        }

        private void FadeIn()
        {
            // OpenPanel sets the alpha to 0 first, so the fade always runs from transparent to
            // opaque over 0.5 seconds.
            OpenPanel();
            background.DOFade(1f, 0.5f);
        }

        private void FadeOut()
        {
            // ClosePanel runs only when the fade completes, so the panel stays active while it
            // fades out.
            background.DOFade(0f, 0.5f).OnComplete(OnFadeOutComplete);
        }

        private void OnFadeOutComplete()
        {
            ClosePanel();
        }

        private void OpenPanel()
        {
            background.alpha = 0f;
            background.gameObject.SetActive(true);
            StopVideo();
        }

        private void ClosePanel()
        {
            background.alpha = 0f;
            background.gameObject.SetActive(false);
            StopVideo();
        }

        /// <summary>
        /// Saves the active render texture, clears the help texture's colour to transparent and its
        /// depth, then restores the previous one so other rendering is unaffected.
        /// </summary>
        public void ClearOutRenderTexture()
        {
            RenderTexture rt = RenderTexture.active;
            RenderTexture.active = renderTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = rt;
        }
    }
}

// Stand-in for the engine's VideoPlayer (UnityEngine.Video): it keeps its source (a clip or a
// url), the play state, the time and the frame. Decoding and showing the picture are a host part,
// so nothing is decoded: a clip gives its own length and frame rate, and a url stands for a fixed
// video of UrlLength seconds at UrlFrameRate frames a second. Play prepares first (isPrepared,
// prepareCompleted once), then time and frame advance each frame by Time.deltaTime while the
// component is enabled and active; at the end playback stops and loopPointReached is raised.
// Setting time updates frame and the other way round; changing the source, url or clip stops the
// player and forgets the preparation and position.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Stand-in only: the length, in seconds, that any url's video has.</summary>
        public const double UrlLength = 60.0;

        /// <summary>Stand-in only: the frame rate that any url's video has.</summary>
        public const float UrlFrameRate = 30f;

        [SerializeField]
        private VideoSource m_Source = VideoSource.VideoClip;

        [SerializeField]
        private string m_Url = string.Empty;

        [SerializeField]
        private VideoClip m_Clip;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        private bool m_Playing;
        private bool m_Prepared;
        private double m_Time;
        private long m_Frame;

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public VideoSource source
        {
            get { return m_Source; }
            set
            {
                if (m_Source != value)
                {
                    m_Source = value;
                    Stop();
                }
            }
        }

        public string url
        {
            get { return m_Url; }
            set
            {
                if (m_Url != value)
                {
                    m_Url = value;
                    Stop();
                }
            }
        }

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                {
                    m_Clip = value;
                    Stop();
                }
            }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool isPlaying => m_Playing;

        public bool isPrepared => m_Prepared;

        /// <summary>Frames in the source: a clip's own, or the url stand-in's once prepared; 0 otherwise.</summary>
        public ulong frameCount
        {
            get
            {
                if (m_Source == VideoSource.VideoClip)
                {
                    return m_Clip != null ? m_Clip.frameCount : 0;
                }
                return m_Prepared ? (ulong)System.Math.Round(UrlLength * UrlFrameRate) : 0;
            }
        }

        /// <summary>Frames a second of the source: a clip's own, or the url stand-in's once prepared; 0 otherwise.</summary>
        public float frameRate
        {
            get
            {
                if (m_Source == VideoSource.VideoClip)
                {
                    return m_Clip != null ? (float)m_Clip.frameRate : 0f;
                }
                return m_Prepared ? UrlFrameRate : 0f;
            }
        }

        public double time
        {
            get { return m_Time; }
            set
            {
                m_Time = System.Math.Max(0.0, value);
                m_Frame = frameRate > 0 ? (long)System.Math.Floor(m_Time * frameRate) : 0;
            }
        }

        public long frame
        {
            get { return m_Frame; }
            set
            {
                m_Frame = System.Math.Max(0L, value);
                m_Time = frameRate > 0 ? m_Frame / (double)frameRate : 0.0;
            }
        }

        /// <summary>Makes the source ready; raises prepareCompleted once. A missing source prepares nothing.</summary>
        public void Prepare()
        {
            if (m_Prepared || !HasSource())
            {
                return;
            }
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            Prepare();
            if (m_Prepared)
            {
                m_Playing = true;
            }
        }

        public void Pause()
        {
            m_Playing = false;
        }

        /// <summary>Stops, goes back to the start and drops the preparation, as the engine does.</summary>
        public void Stop()
        {
            m_Playing = false;
            m_Prepared = false;
            m_Time = 0;
            m_Frame = 0;
        }

        private bool HasSource()
        {
            return m_Source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url);
        }

        private void Awake()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        private void Update()
        {
            if (!m_Playing)
            {
                return;
            }
            double length = frameRate > 0 ? frameCount / (double)frameRate : 0.0;
            time = m_Time + Time.deltaTime;
            if (m_Time >= length)
            {
                m_Time = length;
                m_Frame = (long)frameCount;
                m_Playing = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}

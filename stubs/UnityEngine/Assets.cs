// Stand-in for the engine's assets and their players, which keep state so a run can be read:
// texts, textures and sprites (blank), audio clips and the audio source, the animator's
// parameters and last state, cameras and sprite renderers, and Resources read from the run folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture != null ? texture.name : "sprite" };
        }
    }

    public enum AudioType
    {
        UNKNOWN,
        MPEG,
        OGGVORBIS,
        WAV
    }

    public class AudioClip : Object
    {
        /// <summary>Stand-in only: a clip with its name and length in seconds (no samples are decoded).</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }

        /// <summary>Stand-in only: a clip for a local sound file; a wav file's length is read from its header.</summary>
        public static AudioClip FromFile(string path)
        {
            float length = 0;
            byte[] data = File.ReadAllBytes(path);
            if (path.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) && data.Length >= 44)
            {
                int byteRate = BitConverter.ToInt32(data, 28);
                int dataSize = data.Length - 44;
                length = byteRate > 0 ? (float)dataSize / byteRate : 0;
            }
            return new AudioClip(Path.GetFileNameWithoutExtension(path), length);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            if (clip.length > 0 && time >= clip.length)
            {
                time = 0;
                isPlaying = loop;
            }
        }
    }

    /// <summary>
    /// Keeps its parameters and the state last played on each layer; nothing is animated.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly Dictionary<int, string> states = new Dictionary<int, string>();

        /// <summary>Stand-in only: the state last played on the base layer.</summary>
        public string CurrentState => states.TryGetValue(0, out string s) ? s : string.Empty;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            states[Math.Max(0, layer)] = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
        {
            Play(stateName, layer);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return FindObjectsOfType<Camera>(false).FirstOrDefault(c => c.enabled);
            }
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>
    /// Loads from the Resources folder of the run folder, by path without extension: sounds
    /// (wav, mp3, ogg), pictures (png, jpg) as blank textures, and texts (txt, json).
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static string Folder => Path.Combine(Engine.RunFolder, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            if (cache.TryGetValue((file, type), out Object found) && found)
            {
                return found;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (type.IsAssignableFrom(typeof(AudioClip)) && (ext == ".wav" || ext == ".mp3" || ext == ".ogg"))
            {
                asset = AudioClip.FromFile(file);
            }
            else if (type.IsAssignableFrom(typeof(Texture2D)) && (ext == ".png" || ext == ".jpg"))
            {
                asset = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(file) };
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)) && (ext == ".txt" || ext == ".json"))
            {
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (asset != null)
            {
                cache[(file, type)] = asset;
            }
            return asset;
        }
    }
}

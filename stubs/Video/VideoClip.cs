// Stand-in for the engine's VideoClip asset (UnityEngine.Video): a named clip with its frame count
// and frame rate. The host makes clips with the stand-in-only constructor.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>Stand-in only: a clip of the given length in seconds at the given frame rate.</summary>
        public VideoClip(string name, double length, double frameRate)
        {
            this.name = name;
            this.frameRate = frameRate;
            frameCount = (ulong)System.Math.Round(length * frameRate);
        }

        public double frameRate { get; }

        public ulong frameCount { get; }
    }
}

/*
 * Resolves sound and voice file names to paths and loads them as AudioClips, handing the result to
 * a callback. In Resources mode, GetAudioClip loads from a path under the data folder with no file
 * extension. In the other mode it checks the extension, tries Resources again, and if nothing is
 * found starts a coroutine on the given MonoBehaviour. That coroutine fetches the file from the
 * streaming assets data folder with UnityWebRequest. GetAudioPath picks a path helper by audio
 * mode, and the helpers combine the folder constants above.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Tool
{
    public class FileLoadManager
    {
        public static readonly string dataFolderName = "data";
        public static readonly string imagesFolderPath = "multimedia/images/";
        public static readonly string audiosFolderPath = "multimedia/audios/";
        public static readonly string narrationsFolderPath = "multimedia/voices/";
        public static readonly string videosFolderPath = "multimedia/videos/";
        public static readonly string jsonsFolderPath = "jsons/";

        public static void GetAudioClip(MonoBehaviour instance, EnumsHolder.AudioFileMode audioMode, string filename, string foldername, Action<AudioClip> callback, bool fromResources = true)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning("GetAudioClip " + filename);
            }
            // When Resources has no clip in this mode, the callback is not invoked at all.
            if (fromResources)
            {
                string clipPath = GetAudioPath(filename, foldername, audioMode, fromResources);
                Debug.LogWarning(clipPath);
                AudioClip clip = Resources.Load<AudioClip>(clipPath);
                if (clip)
                {
                    callback.Invoke(clip);
                }
            }
            else
            {
                AudioType audioType = GetAudioTypeFromFilename(filename);
                // Only names ending in mp3, ogg or wav get past this check; any other name reports
                // null at once.
                if (audioType == AudioType.UNKNOWN)
                {
                    callback.Invoke(null);
                    return;
                }
                // Resources is tried first even in this mode, so a bundled clip takes priority
                // over a file on disk.
                string clipPath = GetAudioPath(filename, foldername, audioMode, true);
                Debug.LogWarning(clipPath);
                AudioClip clip = Resources.Load<AudioClip>(clipPath);
                if (clip)
                {
                    callback.Invoke(clip);
                    return;
                }
                clipPath = GetAudioPath(filename, foldername, audioMode, false);
                // The Uri constructor throws unless clipPath is absolute, so a bad streaming
                // assets path fails here before any request starts.
                Uri uri = new Uri(clipPath, UriKind.Absolute);
                instance.StartCoroutine(GetAudioClip(clipPath, uri, audioType, callback));
            }
        }

        public static IEnumerator GetAudioClip(string clipPath, Uri uri, AudioType audioType, Action<AudioClip> callback)
        {
            // The using block disposes the request after the callback has run, on both the error
            // and the success branch.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(clipPath, audioType))
            {
                yield return www.SendWebRequest();

                // Network and HTTP failures both end in a null callback, so receivers must handle
                // null.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    callback.Invoke(null);
                }
                else
                {
                    AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                    callback.Invoke(clip);
                }
            }
        }

        public static AudioType GetAudioTypeFromFilename(string _filename)
        {
            // Matching is on the raw ending and is case-sensitive: "a.MP3" gives UNKNOWN, while a
            // name ending in "mp3" with no dot still counts.
            if (_filename.EndsWith("mp3"))
            {
                return AudioType.MPEG;
            }
            else if (_filename.EndsWith("ogg"))
            {
                return AudioType.OGGVORBIS;
            }
            else if (_filename.EndsWith("wav"))
            {
                return AudioType.WAV;
            }

            return AudioType.UNKNOWN;
        }

        static string GetAudioPath(string filename, string foldername, EnumsHolder.AudioFileMode audioMode, bool fromResources)
        {
            switch (audioMode)
            {
                case EnumsHolder.AudioFileMode.SOUND:
                    // Resources.Load paths take no extension, so from Resources the name goes
                    // through WithNoExtension; from disk the full file name is appended to the
                    // folder path.
                    return fromResources ? $"{GetPath_ForAudios(true)}{filename.WithNoExtension()}" : $"{GetPath_ForAudios()}{filename}";
                case EnumsHolder.AudioFileMode.VOICE:
                    // Only the Resources voice path includes foldername. Without one the folder
                    // path ends in a slash, which is trimmed so the two parts meet with one.
                    return fromResources ? $"{GetPath_ForVoices(foldername, true).TrimEnd('/')}/{filename.WithNoExtension()}" : $"{GetPath_ForVoices(foldername, false)}{filename}";
                default:
                    // Any other mode yields an empty path.
                    return string.Empty;
            }
        }

        public static string GetPath_ForVoices(string foldername, bool fromResources = false)
        {
            if (fromResources)
            {
                var path = Path.Combine(dataFolderName, narrationsFolderPath);
                // A blank foldername adds nothing, which leaves the path ending in the constant's
                // trailing slash.
                if (!string.IsNullOrWhiteSpace(foldername))
                {
                    path = Path.Combine(path, foldername);
                }
                Debug.LogWarning(path);
                return path;
            }
            return Path.Combine(GetAppDataFolderPath(), narrationsFolderPath);
        }

        public static string GetPath_ForAudios(bool fromResources = false)
        {
            return fromResources ? Path.Combine(dataFolderName, audiosFolderPath) : Path.Combine(GetAppDataFolderPath(), audiosFolderPath);
        }
        public static string GetAppDataFolderPath()
        {
            return Path.Combine(Application.streamingAssetsPath, dataFolderName);
        }
    }
}

// Stand-in for UnityEngine assets and built-in components: Sprite, Texture2D, TextAsset, AudioClip, AudioSource, Animator, Camera, CanvasGroup, renderers, Rigidbody2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; internal set; }
        public int height { get; internal set; }
        internal byte[] data;
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            tex.data = data;
            // Width and height are read as big-endian values from the PNG header; other data keeps
            // the size, and true comes back anyway, whereas Unity returns false for data it cannot
            // load.
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; internal set; } = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void Stop() { isPlaying = paused = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string currentState { get; private set; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void Play(string stateName) => currentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera is taken; Unity picks one tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            // Position and mass are ignored, so no torque results, unlike Unity.
            velocity += force * (mode == ForceMode2D.Impulse ? 1f : 0.02f);
        }
    }
}

// A stand-in for the Unity engine: camera, renderer, sound, animator and UI text, with no real drawing or audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // An orthographic camera: screen pixels (origin bottom left) to world units and back.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; } = 5f;

        public int pixelWidth { get; } = 540;

        public int pixelHeight { get; } = 960;

        public static Camera main => Engine.SceneObjects().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private float unitsPerPixel => 2f * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - pixelWidth / 2f) * unitsPerPixel, centre.y + (position.y - pixelHeight / 2f) * unitsPerPixel, centre.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3((position.x - centre.x) / unitsPerPixel + pixelWidth / 2f, (position.y - centre.y) / unitsPerPixel + pixelHeight / 2f, position.z - centre.z);
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Material
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color color) ? color : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color color)
        {
            colors[name] = color;
        }
    }

    // Placeholder art: a unit sprite, sized by its object's scale, that draws nothing.
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; } = new Material();

        public Bounds bounds => new Bounds { size = transform.localScale };

        internal override Component CopyTo(GameObject copy)
        {
            var renderer = (Renderer)base.CopyTo(copy);
            renderer.material = new Material(material);
            return renderer;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    // The speaker: a clip played is written to the console and plays for its length.
    public class AudioSource : Behaviour
    {
        private float endTime = -1f;

        public float volume { get; set; } = 1f;

        public bool isPlaying => Time.time < endTime;

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("sound: " + clip.name);
            endTime = Math.Max(endTime, Time.time + clip.length);
        }

        public void Stop()
        {
            endTime = -1f;
        }
    }

    // Keeps the state it was last told to play, for the host to read.
    public class Animator : Behaviour
    {
        public string lastPlayed { get; private set; }

        public void Play(string stateName)
        {
            lastPlayed = stateName;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace: the scripts name it and call nothing in it.
    public static class SceneManager
    {
    }
}

// Stand-in for the Unity engine (UnityEngine.dll): renderers, sound, particles, camera, screen
// and input hold state only; nothing is drawn. Sounds and vibration write one line each on
// standard output, so a player of the console host hears them as text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material()
        {
            name = "Default-Material";
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out var value) ? value : 0; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color[] colors = new Color[0];

        internal Mesh Copy()
        {
            return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone(), uv2 = (Vector2[])uv2.Clone(), colors = (Color[])colors.Clone() };
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        private Material sharedMaterialValue;
        [NonSerialized]
        private bool ownMaterial;

        public Material sharedMaterial
        {
            get { return sharedMaterialValue; }
            set { sharedMaterialValue = value; ownMaterial = false; }
        }

        /// <summary>
        /// The renderer's own copy: made on first read from the shared one, or a default one.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    sharedMaterialValue = sharedMaterialValue == null ? new Material() : new Material(sharedMaterialValue);
                    ownMaterial = true;
                }
                return sharedMaterialValue;
            }
            set
            {
                sharedMaterialValue = value;
                ownMaterial = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized]
        private Mesh ownMesh;

        /// <summary>
        /// The filter's own copy of the shared mesh, made on first read.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (ownMesh == null || ownMesh != sharedMesh)
                {
                    ownMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    sharedMesh = ownMesh;
                }
                return ownMesh;
            }
            set { sharedMesh = ownMesh = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("Sound: " + (clip == null ? "(no clip)" : clip.name));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("Sound: " + (oneShot == null ? "(no clip)" : oneShot.name));
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private Color startColor = Color.white;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// Like Unity's, a handle: setting through a copy sets the particle system.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// Orthographic: the screen's height spans twice orthographicSize world units around the
        /// camera's position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2 / pixelHeight;
            Vector3 cameraPosition = transform.position;
            return new Vector3(cameraPosition.x + (position.x - pixelWidth / 2f) * unitsPerPixel, cameraPosition.y + (position.y - pixelHeight / 2f) * unitsPerPixel, cameraPosition.z + position.z);
        }
    }

    /// <summary>
    /// A fixed portrait phone screen; the safe area is the whole screen.
    /// </summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("Vibrate");
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public Color color = Color.white;
    }
}

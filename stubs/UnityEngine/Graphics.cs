// Stands in for Unity's rendering side (UnityEngine): textures, Resources, materials, renderers,
// meshes and text meshes. They hold their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public readonly int width;
        public readonly int height;
        public FilterMode filterMode = FilterMode.Bilinear;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the image wrap around, as Unity's default repeat mode.</summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        private int Index(int x, int y)
        {
            x %= width;
            y %= height;
            return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
        }

        /// <summary>Nothing to upload here.</summary>
        public void Apply() { }
    }

    public static class Resources
    {
        /// <summary>
        /// The PNG files in Resources/path beside the running program, by file name, each named
        /// by its file name without extension; row 0 is the bottom of the image, as Unity's.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            List<Object> loaded = new List<Object>();
            // Any type but Texture2D, and any file but a PNG, gives nothing in this stub; Unity's
            // Resources.LoadAll returns the assets of the asked type from every Resources folder
            // of the project.
            if (!Directory.Exists(folder) || systemTypeInstance != typeof(Texture2D))
                return loaded.ToArray();
            string[] files = Directory.GetFiles(folder, "*.png");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                ImageResult image;
                using (FileStream stream = File.OpenRead(file))
                    image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                Texture2D tex = new Texture2D(image.Width, image.Height);
                tex.name = Path.GetFileNameWithoutExtension(file);
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                        byte[] d = image.Data;
                        tex.SetPixel(x, y, new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f));
                    }
                }
                loaded.Add(tex);
            }
            return loaded.ToArray();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Color color = Color.white;

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<string, float>(source.floats);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture tex;
            return textures.TryGetValue(propertyName, out tex) ? tex : null;
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

        public Vector2 GetTextureScale(string propertyName)
        {
            Vector2 scale;
            return scales.TryGetValue(propertyName, out scale) ? scale : new Vector2(1, 1);
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 offset;
            return offsets.TryGetValue(propertyName, out offset) ? offset : Vector2.zero;
        }
    }

    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material shared;
        [NonSerialized] private bool instanced;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        /// <summary>The material that clones of this object share; a plain white one until set.</summary>
        public Material sharedMaterial
        {
            get
            {
                if (shared == null)
                    shared = new Material();
                return shared;
            }
            set
            {
                shared = value;
                instanced = false;
            }
        }

        /// <summary>This renderer's own copy, made on first use, as Unity's.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = new Material(sharedMaterial);
                    instanced = true;
                }
                return shared;
            }
        }

        /// <summary>The world box around the mesh, or around a unit cube without one.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.mesh != null ? filter.mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBox(transform, local);
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Assigning triangles or vertices leaves bounds as they were here until RecalculateBounds
        /// runs; Unity recalculates the bounds itself when triangles are assigned.
        /// </summary>
        public Bounds bounds;

        public void RecalculateBounds()
        {
            bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in vertices)
                bounds.Encapsulate(v);
        }
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// A plain field here, null until set and shared with whatever else holds that mesh;
        /// Unity's MeshFilter.mesh getter makes and assigns a copy of the shared mesh on first use,
        /// or a new mesh when none is set.
        /// </summary>
        public Mesh mesh;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

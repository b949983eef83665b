// Stand-in for Unity's camera, renderers and render assets (data only, nothing is drawn), used so the game builds and runs without the engine.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    // Looks straight down: screen point (x, y) lies over world (camera.x + x, camera.z + y).
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // This takes the first live camera whose object is active, with no tag check,
                // while Unity's Camera.main returns only an enabled camera tagged MainCamera.
                foreach (Object o in Registry.Live())
                    if (o is Camera c && !c.destroyed && c.gameObject.activeInHierarchy)
                        return c;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 cam = transform.position;
            return new Ray(new Vector3(cam.x + p.x, cam.y, cam.z + p.y), Vector3.down);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + new Vector3(p.x, -p.z, p.y);
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// This stub stores the material plainly, while Unity's material getter makes and returns a
        /// copy of the material for this renderer.
        /// </summary>
        public Material material { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture texture)
        {
            textures[name] = texture;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels start as Unity's grey; coordinates outside the texture are clamped to its edge.
    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(0.804f, 0.804f, 0.804f, 1);
        }

        int Index(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return x + y * width;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                result[i] = pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
                pixels[i] = colors[i];
        }

        /// <summary>
        /// This is empty here, while in Unity Apply uploads the changed pixels to the graphics
        /// card.
        /// </summary>
        public void Apply()
        {
        }
    }
}

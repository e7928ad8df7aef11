// Stand-in for Unity's art assets: textures, sprites, fonts, audio clips and materials are blank holders with a name.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }
    public class Font : Object { }
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }
    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<int, object> m_Values = new System.Collections.Generic.Dictionary<int, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Values set by SetFloat, SetColor or SetTexture are not copied, unlike Unity.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; renderQueue = source.renderQueue; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 3000;
        public Texture mainTexture { get; set; }
        public void SetFloat(int id, float value) { m_Values[id] = value; }
        public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return m_Values.TryGetValue(Shader.PropertyToID(name), out object v) ? (float)v : 0f; }
        public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
    }
}

// Stand-in for UnityEngine legacy GUI elements (GUIText, GUITexture), headless: plain state; GUITexture.HitTest tests its screen rectangle.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public class GUIText : GUIElement
    {
        private Material m_Material;
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public Vector2 pixelOffset { get; set; }
        public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
    }

    public class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }

        // The screen rectangle, as Unity places it: the transform's x, y are viewport coordinates,
        // its scale a share of the screen centred there, and pixelInset adds pixels on top.
        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 p = transform.position, s = transform.localScale;
            Rect inset = pixelInset;
            float w = s.x * Screen.width + inset.width, h = s.y * Screen.height + inset.height;
            float x = p.x * Screen.width - s.x * Screen.width / 2f + inset.x, y = p.y * Screen.height - s.y * Screen.height / 2f + inset.y;
            return enabled && screenPosition.x >= x && screenPosition.x < x + w && screenPosition.y >= y && screenPosition.y < y + h;
        }
    }
}

// Stand-in for Unity's UI (UnityEngine.UI Canvas, Image, Slider) and TextMesh Pro (TMPro.TextMeshProUGUI):
// they hold what the scripts set on them, for the host to read; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Transform rectTransform => transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

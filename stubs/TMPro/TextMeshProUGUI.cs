// Stand-in for TextMesh Pro (TMPro): a UI text component holding its text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}

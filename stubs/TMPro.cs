// Stand-in for TextMesh Pro (TMPro): a world text component that holds its text.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

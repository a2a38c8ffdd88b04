// Stand-in for TextMeshPro (TMPro): a text component that holds its string.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text = ""; }
}

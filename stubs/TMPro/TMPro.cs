// Stand-in for TextMesh Pro (TMPro): one empty type so `using TMPro;` binds; nothing in the game uses it.
namespace TMPro
{
    public class TextMeshProUGUI
    {
    }
}

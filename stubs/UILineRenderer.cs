// Stand-in for the "Unity UI Extensions" package's line renderer: the type only, as the game names it in
// one field; not the package's code.
namespace UnityEngine.UI.Extensions
{
	public class UILineRenderer : MaskableGraphic { }
}

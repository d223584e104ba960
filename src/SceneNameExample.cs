using UnityEngine;

/// <summary>
/// Both string fields hold a scene name and differ only in the flag.
/// </summary>
public class SceneNameExample : MonoBehaviour
{
	/// <summary>
	/// build settings に含まれているScene名のみ列挙し切り替える
	/// </summary>
	[SceneName(true)]
	public string sceneName;

	/// <summary>
	/// build settings に含まれていないものも含め、全て列挙する
	/// </summary>
	[SceneName(false)]
	public string sceneName2;
}

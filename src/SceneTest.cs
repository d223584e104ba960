/*
 * Declares an empty MonoBehaviour component that has no fields and no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneTest : MonoBehaviour {
}

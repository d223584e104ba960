/*
 * Hooks for a pooled animated text: one clears the player's just-pushed flag, the other hides the
 * object and moves it from busy to pool.
 */
using UnityEngine;

public class AnimatedSum : MonoBehaviour {
	[SerializeField] private Player player;

	public void FirstStep(){
		player.animatedStringJustPushed = false;
	}

	public void EndStep(){
		gameObject.SetActive(false);
		player.animatedStringsBusy.Remove( gameObject );
		player.animatedStringsPool.Add( gameObject );
	}
}

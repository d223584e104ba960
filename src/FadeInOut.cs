/*
 * Fades a CanvasGroup: FadeIn activates the object and enables raycasts, FadeOut disables them,
 * and each only sets a pending flag that LateUpdate turns into a running fade one frame later.
 * Alpha changes by deltaTime divided by the speed, so a speed is seconds per fade; a finished
 * fade-out deactivates the object.
 */
using UnityEngine;

[RequireComponent (typeof(CanvasGroup))]
public class FadeInOut : MonoBehaviour {
	
	private CanvasGroup canvasGroup;
	
	private bool fadeInNextFrame;
	private bool fadeOutNextFrame;
	
	private bool _isFadingIn;
	private bool _isFadingOut;
	/*просто переменные для отображения плавного появления и исчезания окна в секундах*/
	public float fadeInSpeed;
	public float fadeOutSpeed;
	
	
	public bool isFadingIn {
		get {
			// Includes a requested fade not yet started, covering the one-frame delay.
			return _isFadingIn || fadeInNextFrame;
		}
	}
	
	public bool isFadingOut {
		get {
			return _isFadingOut || fadeOutNextFrame;
		}
	}
	
	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
	}
	
	// Use this for initialization
	void Start () {
		// Zero or negative speeds fall back to the shared SettingsManager value.
		if(fadeInSpeed <= 0)
		{
			fadeInSpeed = SettingsManager.fadeInOutSpeed;
		}
		if(fadeOutSpeed <= 0)
		{
			fadeOutSpeed = SettingsManager.fadeInOutSpeed;
		}
	}
	
	//Позволяет функции fadingIn, плавно показать элемент 
	void LateUpdate () {
		if (_isFadingIn) {
			fadeInNextFrame = false;
			// With fadeInSpeed 0.5 at 60 fps each frame adds about 0.033, reaching full alpha in
			// about 30 frames.
			canvasGroup.alpha += Time.deltaTime/fadeInSpeed;
			if(canvasGroup.alpha >= 1)
			{
				OnFadedIn();
			}
		} else if (_isFadingOut) {
			fadeOutNextFrame = false;
			canvasGroup.alpha -= Time.deltaTime/fadeOutSpeed;
			if(canvasGroup.alpha <= 0)
			{
				OnFadedOut();
			}
		} else if (fadeInNextFrame){
			_isFadingIn = true;
		} else if (fadeOutNextFrame) {
			_isFadingOut = true;
		}
	}
	
	private void StopFading()
	{
		_isFadingIn = false;
		_isFadingOut = false;
		fadeInNextFrame = false;
		fadeOutNextFrame = false;
	}
	
	//при вызове метода активирует gameobject, делает непрозрачным с возвожностью нажатия
	public void FadeIn()
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			canvasGroup.alpha = 0;
		}
		// A fully visible object is left alone unless a fade-out is pending, which this cancels.
		if(canvasGroup.alpha < 1 || fadeOutNextFrame)
		{
			StopFading();
			canvasGroup.blocksRaycasts = true;
			fadeInNextFrame = true;
		}
	}
	
	//при вызове метода делает прозрачным без возвожности нажатия
	public void FadeOut()
	{
		if(gameObject.activeSelf || fadeInNextFrame)
		{
			StopFading();
			canvasGroup.blocksRaycasts = false;
			fadeOutNextFrame = true;
		}
	}
	public void OnFadedOut()
	{
		StopFading();
		gameObject.SetActive(false);
	}
	public void OnFadedIn()
	{
		StopFading();
	}
}

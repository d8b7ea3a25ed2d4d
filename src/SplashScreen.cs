/*
 * Shows a splash texture loaded at runtime and drives its alpha through a small state machine in
 * Update. Awake starts LoadSprite, and its callback sets the texture and switches _status to
 * FadeIn. From then on each frame advances the state and writes _alpha into splashSprite's color.
 * Until that callback runs, _status stays None, so Update changes nothing on screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the splash texture in, holds it for a time or until a key is pressed, then fades out and
/// loads the next scene once the fade-out has finished. Nothing runs unless showSplash is set.
/// </summary>
public class SplashScreen : MonoBehaviour {
	public bool showSplash;
	public float fadeSpeed;
	public float waitTime;
	public bool waitForInput;
	public string sceneWaitLoad;
	public UITexture splashSprite;

    private int logoNum = 1;
	private float _timeFadingInFinished;
	private float _alpha;
	private FadeStatus _status;

    IEnumerator LoadSprite(string spriteName, System.Action<Texture2D> cb)
    {
        // The PNG is read from the streaming assets folder, so "logo1" becomes
        // "<StreamingAssetsPath>/logo1.png". On a load error cb is never called.
        string assetPath = string.Format("{0}/{1}.png", Utils.StreamingAssetsPath, spriteName);
        WWW www = new WWW(assetPath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            if (cb != null)
            {
                cb(tex);
            }
        }
        www.Dispose();
    }

	private void Awake(){

		if (showSplash) {
			_status = FadeStatus.None;
            logoNum = 1;

            if (logoNum == 2)
            {
                StartCoroutine(LoadSprite("MMLogo", (sprite) =>
                {
                    splashSprite.mainTexture = sprite;
                    splashSprite.MakePixelPerfect();

                    StartCoroutine(DisplayMMLogo());
                }));
            }
            else if (logoNum == 1)
            {
                StartCoroutine(LoadSprite("logo1", (sprite) =>
                {
                    splashSprite.mainTexture = sprite;
                    splashSprite.MakePixelPerfect();

                    // Starting at zero makes the fade-in begin fully transparent.
                    _alpha = 0;
                    _status = FadeStatus.FadeIn;
                    Logger.Debug("SplashScreen FadeIn " + sprite.name);
                }));
            }
		}
	}

    IEnumerator DisplayMMLogo()
    {
        yield return new WaitForSeconds(1.8f);

        StartCoroutine(LoadSprite("logo1", (sprite) =>
        {
            splashSprite.mainTexture = sprite;
            splashSprite.MakePixelPerfect();

            _status = FadeStatus.FadeIn;
        }));
    }

	void Update(){
		if (!showSplash)
			return;

		switch (_status) {
		case FadeStatus.FadeIn:
			// With fadeSpeed 0.5, alpha passes 1.0 after about two seconds. It is then clamped to
			// 1 and the hold timer starts.
			_alpha += fadeSpeed * TimeMgr.deltaTime;

			if (_alpha > 1.0f) {
				_status = FadeStatus.FadeWaiting;
				_timeFadingInFinished = TimeMgr.time;
				_alpha = 1.0f;
			}
            break;
		case FadeStatus.FadeWaiting:
			// && binds tighter than ||. Without waitForInput, the hold ends waitTime seconds after
			// the fade-in finished. With it, only a held key ends the hold.
			if (!waitForInput && TimeMgr.time >= _timeFadingInFinished + waitTime || waitForInput && Input.anyKey){
				_status = FadeStatus.FadeOut;
				Logger.Debug("SplashScreen FadeOut");
			}
			break;
		case FadeStatus.FadeOut:
			_alpha -= fadeSpeed * TimeMgr.deltaTime;
			// The scene loads only once alpha is below zero and sceneWaitLoad is non-empty.
			// Setting None afterwards stops further color writes.
			if (_alpha < 0 && sceneWaitLoad != string.Empty){
				Application.LoadLevel(sceneWaitLoad);
				_status = FadeStatus.None;
			}
			break;
		}

		if (_status != FadeStatus.None) {
			Color newColor = splashSprite.color;
			newColor.a = _alpha;
			splashSprite.color = newColor;
		}

	}
}

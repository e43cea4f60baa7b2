/*
 * Shows a title label that fades in with a TweenAlpha, then fades out and hides itself.
 * ShowDungeonTitle must run first, because it finds and caches the tween that Update reads.
 * OnFinishedFade starts a two-second wait before the tween plays in reverse and notifies
 * subscribers. Update then deactivates the object once the fade-out has taken alpha to zero.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;

public class DungeonTitle : MonoBehaviour {

    protected bool      fadein;
    protected TweenAlpha tween;
    public    delegate void CallbackFinishedFade(bool fadein);
    private CallbackFinishedFade all;
    #region Callback Function
    public event CallbackFinishedFade callbackFinishedFade
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.all += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.all -= value;
        }
    }

    #endregion Callback Function

    void Start () {
	}

	void Update () {
        if(!fadein && tween.alpha <= 0)
        {
            gameObject.SetActive(false);
        }
	}
 
    public void ShowDungeonTitle(string title)
    {
        tween = gameObject.transform.GetComponentInChildren<TweenAlpha>();
        fadein = true;
        tween.Play(true);

        UILabel label = gameObject.GetComponentInChildren<UILabel>();
        label.text = title;
    }

    public IEnumerator OnFadeOut()
    {
        yield return new WaitForSeconds(2f);
        tween.Play(false);
        fadein = false;
    }

    public void OnFinishedFade()
    {
        StartCoroutine( OnFadeOut());

        if(all != null)
        {
            // Subscribers still see fadein as true here, because the coroutine halts at its
            // WaitForSeconds yield before it clears the flag.
            all(fadein);
        }
    }
}

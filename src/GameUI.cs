/*
 * Moves the bottom bar higher when a banner ad is available and starts both hand particle effects
 * 0.1 s after the UI is enabled. It stops them on disable and tags the analytics location as
 * preparing on enable and playing on disable.
 */
using System.Collections;
using UnityEngine;

public class GameUI : MonoBehaviour {
    public HandEffect handEffect;

    private void OnEnable() {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.PREPARE_GAME);
        RectTransform rect = transform.Find("bar").GetComponent<RectTransform>();
        if (AdsManager.instance.IsBannerAvaliable()) {
            rect.anchoredPosition = new Vector2(0, 240);
        } else {
            rect.anchoredPosition = new Vector2(0, 200);
        }
        StartCoroutine(DelayPlay());
    }
    private IEnumerator DelayPlay() {
        yield return new WaitForSeconds(0.1f);
        handEffect.left.Play();
        handEffect.right.Play();
    }

    private void OnDisable() {
        handEffect.left.Stop();
        handEffect.right.Stop();

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.PLAY_GAME);
    }
    void Start() {

    }
}

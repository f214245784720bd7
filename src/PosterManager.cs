using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Drives the poster visuals: skin sprites and textures, background cross-fades and a delayed zoom
/// effect.
/// </summary>
public class PosterManager : MonoBehaviour {

	public Animation posterEffect;
	public ParticleSystem posterZoomEffect;
	public ParticleSystem posterBubbleEffect;
	public Image mainObjectImg;
	public Sprite[] mainImgs;
	public Image[] posterBgs;
	public Texture2D[] effectZoom;
	public Sprite[] roadSprites;
	public Texture2D[] effectBubble;
	public ParticleSystemRenderer posterZoomEffectRenderer, bubbleEffectRenderer;
	public SpriteRenderer roadSpriteRenderer;
	public static PosterManager instance;
	public Sprite[] waveSprites;

	void Awake() {
		instance = this;
	}
	public void StartEffect() {
		StartCoroutine(PosterEffect());
	}

	IEnumerator PosterEffect() {
		if (GameController.controller.game == GameStatus.LIVE) {
			// Waits for the current jump time less 0.08s, scaled by the ball's timeScale; e.g.
			// 0.58s jump with timeScale 2 gives (0.5)/2 = 0.25s.
			float currentJumpTime = (Spawner.s.GetCurrentJumpTime(false) - 0.08f)/Ball.b.timeScale;
			yield return new WaitForSeconds (currentJumpTime);
			if (posterEffect != null) {
				posterEffect.Play ();
				posterZoomEffect.Play ();
			}
		}
	}

	/// <summary>
	/// The same id indexes every skin array, so each array needs an entry at id.
	/// </summary>
	public void SetSkin(int id) {
        if (mainObjectImg != null) {
			mainObjectImg.sprite = mainImgs [id];
		}
		if (posterZoomEffectRenderer != null) {
			posterZoomEffectRenderer.sharedMaterial.SetTexture ("_MainTex", effectZoom [id]);
		}
		// Setting the texture on sharedMaterial changes every renderer that uses that material.
		bubbleEffectRenderer.sharedMaterial.SetTexture("_MainTex", effectBubble[id]);
		roadSpriteRenderer.sprite = roadSprites [id];
		if (WaveEffect.instance != null) {
			WaveEffect.instance.ChangeSprite (waveSprites [id]);
		}
	}
	public void Reset(int id) {
		// Cancels a pending poster effect and any half-finished background transition before state
		// is restored.
		StopAllCoroutines ();
		if (posterZoomEffect != null) {
			posterZoomEffect.gameObject.SetActive (true);
		}
		for (int i = 0; i < posterBgs.Length; i++) {
			posterBgs [i].gameObject.SetActive (false);
		}
		posterBgs [id].gameObject.SetActive (true);
		posterBgs [id].canvasRenderer.SetAlpha (1);
		// Road is set fully opaque white and the main image to white at half alpha.
		Color roadAlpha = Color.white;
		roadSpriteRenderer.color = roadAlpha;
		roadAlpha.a *= 0.5f;
		if (mainObjectImg != null) {
			mainObjectImg.color = roadAlpha;
		}
		SetSkin (id);
	}
	public void SwitchBackGround(int current, int next, float time) {
		StartCoroutine (BackgroundTransition(current, next, time));
	}

	IEnumerator BackgroundTransition(int current, int next, float time) {
		posterBgs [next].gameObject.SetActive (true);
		posterBgs [current].CrossFadeAlpha (0, time, false);
		posterBgs [next].canvasRenderer.SetAlpha (0);
		posterBgs [next].CrossFadeAlpha (1, time, false);
		if (posterZoomEffect != null) {
			posterZoomEffect.gameObject.SetActive (false);
		}
		float t = 0;
		bool noVisible = false;
		Color roadAlpha = roadSpriteRenderer.color;
		float timer;
		while (t < time) {
			t += Time.deltaTime;
			// The skin swaps once, at the midpoint, when the road alpha reaches zero.
			if (t > time / 2 && !noVisible) {
				noVisible = true;
				SetSkin (next);
			}
			// timer runs from 1 to -1, so its absolute value fades out then back in; with time 2,
			// t=0.5 gives 0.5, t=1 gives 0 and t=1.5 gives 0.5.
			timer = 1 - (t / time) * 2;
			// Road color change
			roadAlpha.a = Mathf.Abs(timer);
			roadSpriteRenderer.color = roadAlpha;
			// Main object change
			if (mainObjectImg != null) {
				roadAlpha.a *= 0.5f;
				mainObjectImg.color = roadAlpha;
			}
			yield return null;
		}
		// The old background is only deactivated after its fade, and the zoom effect is shown
		// again.
		posterBgs [current].gameObject.SetActive (false);
		if (posterZoomEffect != null) {
			posterZoomEffect.gameObject.SetActive (true);
		}
	}
}

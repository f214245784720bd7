/*
 * Shows the object, fades its sprite's alpha from 1 to 0 over time seconds, then hides it.
 * ActiveAnim stops any running fade first, so a new hit restarts from full alpha.
 */
using System.Collections;
using UnityEngine;

public class HitShadowAnim : MonoBehaviour
{
    public SpriteRenderer sprite;
    public float time = 0.3f;

    public void ActiveAnim()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        Color c = sprite.color;
        float t = 0;
        while (t < time)
        {
            c.a = 1 - t / time;
            sprite.color = c;
            t += Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}

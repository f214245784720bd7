/*
 * The last WaveEffect to wake is kept in a static field, so Hit can replay its animation from
 * anywhere; before any has woken, Hit does nothing.
 */
using UnityEngine;

public class WaveEffect : MonoBehaviour
{
    public static WaveEffect instance;
    public SpriteRenderer wave;
    public Animation anim;

    void Awake()
    {
        instance = this;
    }

    public static void Hit()
    {
        if (instance != null)
        {
            instance.anim.Play();
        }
    }

    public void ChangeSprite(Sprite s)
    {
        wave.sprite = s;
    }
}

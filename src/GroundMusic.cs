/*
 * Holds an AudioSource; StopMusic stops whatever it is playing.
 */
using UnityEngine;

public class GroundMusic : MonoBehaviour
{
    public AudioSource source;

    public void StopMusic()
    {
        source.Stop();
    }
}

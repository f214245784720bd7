/*
 * Counts a diamond when a Ball-tagged collider touches it while visible, then hides the mesh,
 * plays the burst effect and, after 0.6 s, restores the mesh and deactivates the parent.
 */
using System.Collections;
using UnityEngine;

public class Diamond : MonoBehaviour
{
    public ParticleSystem effect;
    public MeshRenderer mesh;
    public bool x2 = false;
    void OnTriggerEnter(Collider col)
    {
        // Requiring mesh.enabled stops a second count during the burst.
        if (col.CompareTag("Ball") && mesh.enabled)
        {
            GameController.controller.diamond++;
            SoundManager.instance.PlayCoins();
            StartCoroutine(BrustEffect());
        }
    }

    IEnumerator BrustEffect()
    {
        mesh.enabled = false;
        effect.Play();
        yield return new WaitForSeconds(0.6f);
        mesh.enabled = true;
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}

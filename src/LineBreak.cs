/*
 * Hides a text marker when the object named Ball enters it or StartHide is called. It plays the
 * checkpoint sound once, slides the marker back for half a second, then resets it and deactivates
 * it. OnEnable clears the flag, so a reused marker can trigger again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineBreak : MonoBehaviour
{
    public TextMesh text;
    Vector3 originalPosition = Vector3.zero;
    bool isHiding = false;
    void Start()
    {
        originalPosition = transform.localPosition;
        GetComponent<Renderer>().sortingLayerName = "Front";
    }
	private void OnEnable()
	{
        isHiding = false;
	}

	void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Ball" && !isHiding)
        {
            StartCoroutine(Hide());
            SoundManager.instance.PlayCheckPoint();
            isHiding = true;
        }
	}
	public void SetText(string str)
    {
        text.text = str;
    }
    public void StartHide()
    {
        if (!isHiding)
        {
            StartCoroutine(Hide());
            SoundManager.instance.PlayCheckPoint();
            isHiding = true;
        }
    }
    IEnumerator Hide(float time = 0.5f)
    {
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            // Moves 20 units per second toward -z, about 10 units over the default 0.5 s.
            transform.position += Vector3.back * Time.deltaTime * 20;
            yield return null;
        }
        // Restoring the local position lets a reactivated marker appear where it started.
        transform.localPosition = originalPosition;
        gameObject.SetActive(false);
    }
}

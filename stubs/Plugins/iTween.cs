// Stands in for iTween (global namespace). ShakePosition adds an iTween to the target that moves it by random
// offsets within amount (dying away) each frame for time seconds, then puts it back where it was.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 amount;
    Vector3 origin;
    float time;
    float elapsed;

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.amount = amount;
        tween.time = time;
        tween.origin = target.transform.position;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= time)
        {
            transform.position = origin;
            Destroy(this);
            return;
        }
        float left = 1 - elapsed / time;
        transform.position = origin + new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z)) * left;
    }
}

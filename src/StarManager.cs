/*
 * A star pickup holding a count. SetStars parents it, stores n and shows it. Eat writes that count
 * to GameController.stars, replacing the old value, and hides the pickup.
 */
using UnityEngine;

public class StarManager : MonoBehaviour
{
    int star;

    public void SetStars(int n, Transform parent)
    {
        star = n;
        transform.SetParent(parent, false);
        gameObject.SetActive(true);
    }

    public void Eat()
    {
        GameController.controller.stars = star;
        Deactive();
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void Deactive()
    {
        gameObject.SetActive(false);
    }
}

/*
 * The base of the popups: Close destroys the whole popup object, and subclasses may override it.
 */
using UnityEngine;

public class PopupUI : MonoBehaviour
{
    public virtual void Close()
    {
        Destroy(gameObject);
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Building helpers the scene files use (a scene or prefab is built as objects with components).
public static class Make
{
	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	// a scene root, inactive until the scene is built (then Awake runs, as when Unity loads a scene)
	public static GameObject Root(string name, List<GameObject> roots)
	{
		GameObject go = Obj(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static Text Text(string name, Transform parent, string value = "")
	{
		Text text = Add<Text>(name, parent);
		text.text = value;
		return text;
	}

	public static Image Image(string name, Transform parent)
	{
		return Add<Image>(name, parent);
	}

	public static Button Button(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<Image>();
		return go.AddComponent<Button>();
	}
}

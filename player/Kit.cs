using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

// Small helpers the scene builders share: objects placed in the world or on the UI, UI buttons, and blank placeholders
// for every reference field that only holds art or a display.
public static class Kit
{
    public static GameObject Make(string name, Transform parent, Vector3 position, int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    public static T Make<T>(string name, Transform parent, Vector3 position, int layer = 0) where T : Component
    {
        return Make(name, parent, position, layer).AddComponent<T>();
    }

    public static GameObject UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.layer = 5;
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T UI<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

    // A UI button on the object: a click calls each handler in turn, as a scene's OnClick list does.
    public static void Click(GameObject go, params UnityAction[] onClick)
    {
        Button button = go.AddComponent<Button>();
        foreach (UnityAction call in onClick) button.onClick.AddListener(call);
    }

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // Gives every still-empty reference field of the component a blank object of its type, under the component.
    public static T Fill<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                if (f.GetValue(component) is UnityEngine.Object o && o != null) continue;
                object blank = Blank(f.FieldType, f.Name, component.transform);
                if (blank != null) f.SetValue(component, blank);
            }
        return component;
    }

    static object Blank(Type type, string name, Transform parent)
    {
        bool ui = typeof(Graphic).IsAssignableFrom(type) || type == typeof(RectTransform) || type == typeof(Canvas);
        if (type == typeof(GameObject)) return Make(name, parent, parent.position);
        if (type == typeof(Transform)) return Make(name, parent, parent.position).transform;
        if (type == typeof(RectTransform)) return UI(name, parent).transform;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly == typeof(GameObject).Assembly)
            return (ui ? UI(name, parent) : Make(name, parent, parent.position)).AddComponent(type);
        if (type == typeof(Material)) return new Material { name = name };
        if (type == typeof(Sprite)) return new Sprite { name = name };
        if (type == typeof(Mesh)) return new Mesh { name = name };
        if (type == typeof(Texture)) return new Texture2D { name = name };
        if (type == typeof(AudioClip)) return Content.Clip(name, 1f);
        return null;
    }
}

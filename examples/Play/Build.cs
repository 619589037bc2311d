/*
 * Builds scene content in code the way an editor setup would. Go makes a named object under an
 * optional parent, and Add and the small helpers on top of it attach and configure one component
 * each. Set writes a non-public field by reflection. Placeholders runs once a scene is assembled:
 * it walks every object's components and fills each still-null Sprite, AudioClip, Material or Font
 * field with a blank asset named after that field.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>What a designer does in the editor: objects, components, inspector values.</summary>
public static class Build
{
    /// <summary>
    /// The object is parented before SetActive, so passing active false makes it inactive from the
    /// start. With no parent it sits at the scene root.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every component helper below goes through here, so each one gets a fresh object of its own
    /// rather than sharing one.
    /// </summary>
    public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var label = Add<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    public static Image Img(string name, Transform parent, bool active = true)
    {
        return Add<Image>(name, parent, active);
    }

    public static CanvasGroup Group(string name, Transform parent, float alpha, bool active = true)
    {
        var group = Add<CanvasGroup>(name, parent, active);
        group.alpha = alpha;
        return group;
    }

    /// <summary>
    /// Listeners are added in the order given. With no handlers the button has an empty onClick,
    /// and a caller can add to it later, as PowerUp in the scene builder does.
    /// </summary>
    public static Button Btn(string name, Transform parent, params UnityAction[] handlers)
    {
        var button = Add<Button>(name, parent);
        foreach (var handler in handlers)
        {
            button.onClick.AddListener(handler);
        }
        return button;
    }

    public static RectTransform Rect(GameObject go)
    {
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// appear and disappear are the two positions the mover slides between, read on the x axis when
    /// horizontal is true. Every mover made here waits 0.2 seconds.
    /// </summary>
    public static UIMovementController Mover(GameObject go, int appear, int disappear, bool horizontal = false)
    {
        var mover = go.AddComponent<UIMovementController>();
        mover.rectTransform = Rect(go);
        mover.useDX = horizontal;
        mover.appearPos = appear;
        mover.disappearPos = disappear;
        mover.timeDelay = 0.2f;
        return mover;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    public static void Set(object target, string field, object value)
    {
        // Looks up both public and non-public instance fields of the runtime type. A name that is
        // not found makes GetField return null, so the SetValue call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static Image[] Images(string name, Transform parent, int count)
    {
        var images = new Image[count];
        for (int i = 0; i < count; i++)
        {
            // Numbering starts at 1, so Images("DailyCrown", t, 3) makes DailyCrown1, DailyCrown2
            // and DailyCrown3.
            images[i] = Img(name + (i + 1), parent);
        }
        return images;
    }

    /// <summary>Missing art and sound: a blank placeholder named after each empty field.</summary>
    public static void Placeholders()
    {
        foreach (var go in Engine.AllObjects())
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is AudioSource)
                {
                    continue; // an AudioSource with no clip has none
                }
                // Climbs from the component's own type through its base types. For script
                // components it stops before MonoBehaviour; for others it stops when BaseType runs
                // out. DeclaredOnly keeps each level from listing inherited fields a second time.
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) != null)
                        {
                            continue;
                        }
                        if (f.FieldType == typeof(Sprite))
                        {
                            f.SetValue(c, new Sprite(f.Name));
                        }
                        else if (f.FieldType == typeof(AudioClip))
                        {
                            // A field whose name ends in "Bgm" gets a 60-second clip, and any
                            // other gets a 0.3-second one.
                            f.SetValue(c, new AudioClip(f.Name, f.Name.EndsWith("Bgm") ? 60f : 0.3f));
                        }
                        else if (f.FieldType == typeof(Material) || f.FieldType == typeof(Font))
                        {
                            f.SetValue(c, Activator.CreateInstance(f.FieldType, f.Name));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clips("match", 3) gives match1, match2 and match3, each length seconds long.
    /// </summary>
    public static AudioClip[] Clips(string name, int count, float length = 0.3f)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = new AudioClip(name + (i + 1), length);
        }
        return clips;
    }
}

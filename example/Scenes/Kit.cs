// Scene-building helpers for the host's scene builders: objects, sprites, colliders, UI texts and buttons,
// prefabs, the main camera, the fader, the launch singletons and scene registration.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Kit
{
    // Puts a builder into the engine's scene table, at index `at` of the scene order (for LoadLevel(int)).
    public static void Register(int at, string name, Action build)
    {
        Engine.Scenes[name] = build;
        Engine.SceneOrder.RemoveAll(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
        Engine.SceneOrder.Insert(Math.Min(at, Engine.SceneOrder.Count), name);
    }

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        T c = go.AddComponent<T>();
        init?.Invoke(c);
        return c;
    }

    public static GameObject Hide(GameObject go) { go.SetActive(false); return go; }

    public static GameObject Sprite(string name, Transform parent = null, float x = 0, float y = 0, Color? color = null)
    {
        GameObject go = Obj(name, parent, x, y);
        var sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = new Sprite { name = name };
        sr.color = color ?? Color.white;
        return go;
    }

    public static CircleCollider2D Circle(GameObject go, float radius) => Add<CircleCollider2D>(go, c => c.radius = radius);
    public static Rigidbody2D Body(GameObject go) => go.AddComponent<Rigidbody2D>();

    public static GameObject Prefab(GameObject go) => Engine.Prefab(go);

    // A world sprite hit by the scripts' raycasts (SoundBtn, rankBtn): sprite + collider, no body.
    public static GameObject SpriteButton(string name, Transform parent, float x, float y, float radius = 0.4f)
    {
        GameObject go = Sprite(name, parent, x, y);
        Circle(go, radius);
        return go;
    }

    public static GameObject Canvas() => Obj("Canvas", null, 0, 0, true);
    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Obj(name, parent, 0, 0, true);
        go.AddComponent<Image>();
        go.SetActive(active);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "", bool animated = false)
    {
        GameObject go = Obj(name, parent, 0, 0, true);
        if (animated) go.AddComponent<Animator>();
        return Add<Text>(go, t => t.text = text);
    }

    // A UI button (RectTransform, Image, Button) whose onClick runs `onClick`; an optional label child "Text".
    public static Button Button(string name, Transform parent, Action onClick, string label = null)
    {
        GameObject go = Obj(name, parent, 0, 0, true);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(() => onClick());
        if (label != null) Text("Text", go.transform, label);
        return b;
    }

    public static GameObject MainCamera(Color background)
    {
        GameObject go = Obj("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(go, c => { c.orthographicSize = 5; c.backgroundColor = background; });
        return go;
    }

    public static GameObject Fader()
    {
        GameObject go = Obj("Fader", null, 0, 0, true);
        go.AddComponent<Image>();
        go.AddComponent<Animator>();
        return go;
    }

    // The launch singletons of a first scene: they keep themselves across loads and destroy later copies.
    public static GameObject Singletons()
    {
        GameObject ads = Obj("AdsManager");
        ads.tag = "AdsM";
        ads.AddComponent<AdsManager_MY>();
        Obj("LeaderBoardMgr").AddComponent<LB_manager>();
        Add<EnemyCreatorScrpt>(Obj("EnemyCreator"), e => e.adsmgr = ads);
        return ads;
    }
}

// The scene, built in code: the objects the scripts find by name or type, the prefabs they
// instantiate (kept under an inactive holder, so they get no messages) and blank placeholder art.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	/// <summary>The inactive holder of every prefab.</summary>
	public static Transform Prefabs;

	/// <summary>Starts the game: a fresh engine, the scene, and the first frame.</summary>
	public static void Start()
	{
		// The game saves under the user's Personal folder, which .NET gives as $HOME/Documents only
		// when it exists (Unity's runtime gives $HOME).
		System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
		Engine.Reset();
		Engine.LoadLevelHandler = level => { Engine.Reset(); Build(); };
		Build();
	}

	// Scene objects are made under an inactive root and let go when the scene is built, so their
	// fields are set before Awake, as a scene file would hold them.
	static Transform sBuildRoot;
	static readonly Dictionary<string, GameObject> sRoots = new Dictionary<string, GameObject>();

	/// <summary>A top-level scene object made by Make, by name (GameObject.Find sees none while building).</summary>
	public static GameObject Root(string name)
	{
		GameObject g;
		return sRoots.TryGetValue(name, out g) ? g : null;
	}

	public static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		GameObject g = new GameObject(name);
		if (parent == null) sRoots[name] = g;
		g.transform.SetParent(parent ?? sBuildRoot, false);
		foreach (Type t in components) g.AddComponent(t);
		return g;
	}

	public static GameObject Prefab(string name, params Type[] components)
	{
		return Make(name, Prefabs, components);
	}

	/// <summary>Blank placeholder art of the given size in world units.</summary>
	public static UnityEngine.Sprite Blank(float width = 1f, float height = 1f)
	{
		return UnityEngine.Sprite.Create(new Texture2D((int)(width * 100), (int)(height * 100)), new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f), 100f);
	}

	public static SpriteRenderer Sprite(GameObject g, float width = 1f, float height = 1f)
	{
		SpriteRenderer r = g.AddComponent<SpriteRenderer>();
		r.sprite = Blank(width, height);
		return r;
	}

	public static AudioClip Clip(string name, float seconds = 2f)
	{
		return new AudioClip(name, seconds);
	}

	public static BoxCollider2D Box(GameObject g, float width, float height, bool trigger = false)
	{
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(width, height);
		b.isTrigger = trigger;
		return b;
	}

	static void Build()
	{
		Time.fixedDeltaTime = Engine.kFrameTime;
		Input.joystickNames = new[] { "pad 1", "pad 2", "pad 3", "pad 4", "pad 5" };
		Screen.width = 1280;
		Screen.height = 720;
		sRoots.Clear();
		sBuildRoot = new GameObject("SceneBuild").transform;
		sBuildRoot.gameObject.SetActive(false);
		Prefabs = Make("Prefabs").transform;
		Prefabs.gameObject.SetActive(false);
		BuildWorld();
		foreach (Transform t in sBuildRoot) t.SetParent(null, true);
		UnityEngine.Object.DestroyImmediate(sBuildRoot.gameObject);
	}
}

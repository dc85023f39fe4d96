// The host's part of the start: what Unity and the game's scenes would give the scripts. It starts the
// game-server stand-in, builds each scene's root objects as blank objects holding the game's own components,
// with the inspector values a scene holds, and runs the player loop. The rules are all the scripts'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.PowerUp;
using Assets.Scripts.InfiniteRun;
using Assets.Scripts.Managers.LevelSelector;
using Assets.Scripts.Managers.MainMenu;
using Assets.Dranolio.PanAdMediation;
using Assets.Dranolio.PanAnalytics;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using CharacterController = Assets.Scripts.Controllers.CharacterController;
using Object = UnityEngine.Object;

public static class GameHost
{
	/// <summary>The scenes in build order: the entrance scene first, then the episodes and the free run.</summary>
	public static readonly string[] Scenes = { "Entrance", "Episode1", "Episode2", "Episode3", "Episode4", "Episode5", "Infinite" };

	/// <summary>Where the player starts every level (CharacterController.InitialStartPosition).</summary>
	public static readonly Vector3 Start = new Vector3(-28f, -1.6f, 0f);

	public static GameServer Server { get; private set; }

	/// <summary>Adds level content to a level of an episode scene as it is built (tests use it).</summary>
	public static Action<int, int, GameObject> LevelContent;

	/// <summary>Starts the server stand-in and loads the entrance scene; the game starts on the next frames.</summary>
	public static void Boot()
	{
		Engine.Reset();
		ClearStaticEvents();
		if (Server == null)
		{
			Server = GameServer.Start(Path.Combine(AppContext.BaseDirectory, "GameServerData"));
		}
		Engine.GameServer = Server.Address;
		Engine.SceneNames = new List<string>(Scenes);
		Engine.SceneBuilder = BuildScene;
		Engine.LoadScene(Scenes[0]);
	}

	/// <summary>A boot starts the program afresh: the game's static events drop the handlers of an earlier boot's (destroyed) objects.</summary>
	private static void ClearStaticEvents()
	{
		foreach (Type type in typeof(QuadaLia).Assembly.GetTypes())
		{
			foreach (EventInfo e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				FieldInfo field = type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic);
				var handlers = field == null ? null : (Delegate)field.GetValue(null);
				if (handlers == null) continue;
				foreach (Delegate handler in handlers.GetInvocationList())
				{
					if (handler.Target is Object) handlers = Delegate.Remove(handlers, handler);
				}
				field.SetValue(null, handlers);
			}
		}
	}

	/// <summary>
	/// Runs frames until the condition holds; false when it never did. The server answers between frames, as a
	/// network would next to simulated time, so a run goes the same way however fast the machine is.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return true;
			Engine.Step();
			for (int wait = 0; Engine.RequestsInFlight && wait < 5000; wait++) Thread.Sleep(1);
		}
		return condition();
	}

	/// <summary>
	/// What a wired button does: calls a public method, Component.Method, on the scene object holding that component;
	/// OBJECT/Component.Method names the object where several hold it. A button that is not interactable ignores the tap.
	/// </summary>
	public static object Press(string componentDotMethod, params object[] args)
	{
		int dot = componentDotMethod.LastIndexOf('.');
		string method = componentDotMethod.Substring(dot + 1);
		foreach (Component c in Holding(componentDotMethod.Substring(0, dot)))
		{
			foreach (Button button in Object.FindObjectsOfType<Button>())
			{
				if (button.gameObject == c.gameObject && !button.interactable) throw new InvalidOperationException(c.name + "'s button is not interactable: the tap does nothing");
			}
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != method || m.IsSpecialName || m.GetParameters().Length != args.Length) continue;
				object[] values = new object[args.Length];
				for (int i = 0; i < args.Length; i++)
				{
					Type p = m.GetParameters()[i].ParameterType;
					values[i] = p.IsEnum ? Enum.Parse(p, args[i].ToString()) : Convert.ChangeType(args[i], p);
				}
				return m.Invoke(c, values);
			}
		}
		throw new ArgumentException("No scene object holds " + componentDotMethod);
	}

	/// <summary>What the device keyboard does to an input field: puts the text into the UI Text field Component.Field.</summary>
	public static void Type(string componentDotField, string text)
	{
		int dot = componentDotField.LastIndexOf('.');
		foreach (Component c in Holding(componentDotField.Substring(0, dot)))
		{
			FieldInfo field = c.GetType().GetField(componentDotField.Substring(dot + 1));
			if (field == null || field.FieldType != typeof(Text)) continue;
			((Text)field.GetValue(c)).text = text;
			return;
		}
		throw new ArgumentException("No scene object holds the text " + componentDotField);
	}

	/// <summary>
	/// The active scene objects' components of the type Component names, or of OBJECT/Component, on the object named
	/// OBJECT or showing OBJECT on a label of its own (a level item its number).
	/// </summary>
	private static IEnumerable<Component> Holding(string component)
	{
		int slash = component.IndexOf('/');
		string objectName = slash < 0 ? null : component.Substring(0, slash), typeName = component.Substring(slash + 1);
		foreach (Component c in Object.FindObjectsOfType<Component>())
		{
			if ((c.GetType().Name == typeName || c.GetType().FullName == typeName) && (objectName == null || c.name == objectName || Shows(c, objectName))) yield return c;
		}
	}

	/// <summary>Whether a label that is a child of the component's object shows the text.</summary>
	private static bool Shows(Component c, string text)
	{
		foreach (Text label in Object.FindObjectsOfType<Text>())
		{
			if (label.transform.parent == c.transform && label.text == text) return true;
		}
		return false;
	}

	#region Level content

	/// <summary>A blank level object with a box collider at a world point.</summary>
	public static GameObject Box(GameObject level, string name, float x, float y, float width, float height, bool trigger, string tag = null)
	{
		var go = new GameObject(name);
		go.IsBlank = true;
		go.transform.SetParent(level.transform, false);
		go.transform.position = new Vector3(x, y, 0f);
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		if (tag != null) go.tag = tag;
		return go;
	}

	/// <summary>Ground and the first shoot area at the start, and a block up-right of it that the rope's ray along (1,2) hits.</summary>
	public static GameObject StartAndAnchor(GameObject level)
	{
		Box(level, "Ground", Start.x, Start.y - 1f, 3f, 1f, false);
		Box(level, "FirstShootArea", Start.x, Start.y, 3f, 3f, true);
		return Box(level, "Anchor", Start.x + 4f, Start.y + 8f, 6f, 1f, false);
	}

	/// <summary>
	/// The finish area where the first swing rises, reaching down to catch a jump let go on that swing, and the end
	/// banana where the player then walks: at the height CharacterController walks at, lower on River's first four levels.
	/// </summary>
	public static void Finish(GameObject level, int episode, int number)
	{
		Box(level, "FinishArea", Start.x + 6.5f, Start.y + 0.9f, 1f, 6f, true);
		float walkHeight = episode == (int)EpisodeTypes.River && number < 5 ? 1.43f : 2.81f;
		GameObject end = Box(level, "Banana", Start.x + 10f, walkHeight, 1f, 1f, true);
		end.AddComponent<SpriteRenderer>();
		end.AddComponent<Banana>();
	}

	/// <summary>
	/// The plain level the start gives every level: swing from the anchor into the finish. River's levels 2 and 5
	/// hold their tutorial bananas on that swing, and each level offers the power-ups a scene would (the rule
	/// PowerUpController applies to levels other than the current one) with a head-start target on the ground a little way on.
	/// </summary>
	public static void PlainLevel(int episode, int number, GameObject level)
	{
		StartAndAnchor(level);
		Finish(level, episode, number);
		if (episode == (int)EpisodeTypes.River && (number == 2 || number == 5)) TutorialBananas(level, number);
		var data = level.GetComponent<LevelData>();
		data.IsTutanBirdEnabled = data.IsExtraTimeEnabled = episode > (int)EpisodeTypes.River || number >= 7;
		data.IsStopSwingsEnabled = episode == (int)EpisodeTypes.Swamp;
		data.IsStopFireEnabled = episode == (int)EpisodeTypes.Volcano;
		data.IsStopBatEnabled = episode == (int)EpisodeTypes.Horror;
		data.IsStopSpearEnabled = episode == (int)EpisodeTypes.Temple;
		data.HeadStartTarget = Child(level.transform, "HeadStartTarget").transform;
		data.HeadStartTarget.position = new Vector3(Start.x + 1.5f, Start.y, 0f);
	}

	/// <summary>
	/// The tutorial bananas on the first swing, each in its banana container: T1 and T2 on level 2, TU and TB on
	/// level 5, where TutorialActions counts them as the level's bananas 5 and 6 (its first five containers empty).
	/// </summary>
	private static void TutorialBananas(GameObject level, int number)
	{
		string[] names = number == 2 ? new[] { "Banana-T1", "Banana-T2" } : new[] { "Banana-TU", "Banana-TB" };
		var containers = new List<Transform>();
		while (number == 5 && containers.Count < 5) containers.Add(Child(level.transform, "Bananas").transform);
		for (int i = 0; i < names.Length; i++)
		{
			Transform container = Child(level.transform, "Bananas").transform;
			Box(container.gameObject, names[i], Start.x + 3f + 1.5f * i, Start.y + 1.1f, 1f, 1f, true).AddComponent<Banana>();
			containers.Add(container);
		}
		level.GetComponent<LevelData>().Banana1Container = containers.ToArray();
	}

	#endregion

	#region Scenes

	private static void BuildScene(string name)
	{
		if (name == Scenes[0]) BuildEntrance();
		else if (name.StartsWith("Episode")) BuildEpisode(int.Parse(name.Substring("Episode".Length)));
		else if (name == "Infinite") BuildInfinite();
	}

	/// <summary>Creates a root object, inactive until the whole scene is there, as a scene load wakes them together.</summary>
	private static GameObject Root(string name, List<GameObject> scene, bool kept, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.IsBlank = true;
		if (kept) go.AddComponent<DontDestroy>();
		foreach (Type t in components) go.AddComponent(t);
		scene.Add(go);
		return go;
	}

	/// <summary>Empties an inspector reference that filling gave a blank object, and removes that object.</summary>
	private static void Unset(Component owner, string field)
	{
		FieldInfo f = owner.GetType().GetField(field);
		var value = (Component)f.GetValue(owner);
		if (value != null) Object.DestroyImmediate(value.gameObject);
		f.SetValue(owner, null);
	}

	private static void Wake(List<GameObject> scene)
	{
		foreach (GameObject go in scene) go.SetActive(true);
	}

	/// <summary>The entrance scene: the persistent root that every later scene keeps, and EnteranceScene.</summary>
	private static void BuildEntrance()
	{
		var scene = new List<GameObject>();
		GameObject character = Root("Character", scene, true, typeof(Rigidbody2D), typeof(BoxCollider2D),
			typeof(CharacterAudioController), typeof(CharacterController));
		character.tag = "Player";
		Root("InputController", scene, true, typeof(InputController));
		var powerUps = Root("PowerUpController", scene, true, typeof(PowerUpController)).GetComponent<PowerUpController>();
		// A power-up cell per type, as the play canvas holds them.
		foreach (PowerUpTypes type in new[] { PowerUpTypes.StopFire, PowerUpTypes.StopSwing, PowerUpTypes.TutanBird,
			PowerUpTypes.ExtraTime, PowerUpTypes.JawStopper, PowerUpTypes.NoBats })
		{
			var cell = new GameObject(type.ToString()) { IsBlank = true };
			cell.transform.SetParent(powerUps.transform, false);
			cell.AddComponent<PowerUpEntry>().Type = type;
			powerUps.PowerUpEntries.Add(cell.GetComponent<PowerUpEntry>());
		}
		Root("AdController", scene, true, typeof(PanAdMediation), typeof(AdController));
		// The inspector values of these fields: their initializers read Constants before the data is loaded.
		Root("AnalyticsController", scene, true, typeof(PanAnalytics), typeof(AnalyticsController))
			.GetComponent<PanAnalytics>().AnalyticsServerUrl = "http://analytics.example/analytics";
		GameObject selection = Root("LevelSelectionController", scene, true, typeof(LevelSelectionController));
		AddEpisodeItems(selection.GetComponent<LevelSelectionController>().LevelSelectorManager);
		// The promo video plays on the video ad's own surface, which is shown only while the ad is.
		GameObject videoAd = Root("VideoAdController", scene, true, typeof(VideoAdController));
		VideoAdController videoAdController = videoAd.GetComponent<VideoAdController>();
		MediaPlayerCtrl player = videoAdController.RawImage.gameObject.AddComponent<MediaPlayerCtrl>();
		videoAdController.SlotExtraAd.gameObject.SetActive(false);
		Root("CheatingDetectionController", scene, true, typeof(CheatingDetectionController));
		Root("MovingText", scene, true, typeof(MovingText));
		UIController ui = Root("UIController", scene, true, typeof(UIController)).GetComponent<UIController>();
		ui.ButtonShareOnFacebookWall.FacebookSharePictureRootUrl = "http://share.example/share/";
		ui.ButtonInfiniteShareOnFacebookWall.FacebookSharePictureRootUrl = "http://share.example/share/";
		Label(ui.MainMenuManager.FreeBananaText, "FREE_BANANAS");
		// The store's canvas, shown while the store is, holds a buy button per pack and the promo-code button.
		Transform store = ui.StoreManager.StoreCanvas.transform;
		foreach (StorePackItemTypes pack in Enum.GetValues(typeof(StorePackItemTypes)))
		{
			Child(store, pack.ToString()).AddComponent<Button_Store_BuyItem>().Index = pack;
		}
		Child(store, "PromoCode").AddComponent<Button_Store_OpenPromeCode>();
		store.gameObject.SetActive(false);
		// The general pop-up is its own RectTransform, shown only while open (its OnEnable starts the cool-down countdown).
		var generalPopUp = ui.WindowPopUpGeneralInformation;
		Unset(generalPopUp, "RectTransformGeneralInformation");
		generalPopUp.RectTransformGeneralInformation = generalPopUp.gameObject.AddComponent<RectTransform>();
		Root("Tutorial", scene, true, typeof(TutorialUI), typeof(TutorialActions));
		Root("EveryplayController", scene, true, typeof(EveryplayController));
		Root("DebugMenu", scene, true, typeof(DebugMenuManager));
		Root("PanConsole", scene, true, typeof(PanConsole));
		GameObject root = Root("QuadaLia", scene, true, typeof(QuadaLia), typeof(StoreController), typeof(WardrobeController));
		QuadaLia quadaLia = root.GetComponent<QuadaLia>();
		quadaLia.DataFiles = new[] { "clientconstants" };
		quadaLia.ClientVersionNumber = 1;
		// The entrance scene leaves these empty: each episode or free-run scene hands in its own.
		Unset(quadaLia, "LevelController");
		Unset(quadaLia, "InfiniteRunnerController");
		Unset(character.GetComponent<CharacterController>(), "Camera");
		// QuadaLia's own object holds these (Awake takes them with GetComponent); its player is the video ad's.
		Unset(quadaLia, "StoreController");
		Unset(quadaLia, "WardrobeController");
		Unset(quadaLia, "MediaPlayerCtrl");
		quadaLia.MediaPlayerCtrl = player;
		Root("EnteranceScene", scene, false, typeof(EnteranceScene));
		// QuadaLia wakes first: the others read its data and its Instance.
		scene.Remove(root);
		scene.Insert(0, root);
		Wake(scene);
		videoAd.SetActive(false);
		generalPopUp.gameObject.SetActive(false);
	}

	/// <summary>
	/// The level selector's list: an item per episode of 15 levels, open to a player past the level before its
	/// first, and the free run, open from level 10; and the level item it spawns, a prefab out of the scene.
	/// </summary>
	private static void AddEpisodeItems(LevelSelectorManager selector)
	{
		Unset(selector, "ActiveLevelItem");
		selector.LevelPrefab.gameObject.AddComponent<LevelItem>();
		selector.LevelPrefab.gameObject.SetActive(false);
		EpisodeTypes[] episodes = { EpisodeTypes.River, EpisodeTypes.Swamp, EpisodeTypes.Volcano, EpisodeTypes.Horror, EpisodeTypes.Temple, EpisodeTypes.InfiniteRun };
		foreach (EpisodeTypes episode in episodes)
		{
			var go = new GameObject(episode.ToString()) { IsBlank = true };
			go.transform.SetParent(selector.EpisodeContainer, false);
			var item = go.AddComponent<EpisodeItem>();
			item.EpisodeType = episode;
			item.LevelCount = episode == EpisodeTypes.InfiniteRun ? 0 : 15;
			item.RequiredLevelAchievement = episode == EpisodeTypes.InfiniteRun ? 9 : LevelController.GetAchievedLevel(0, episode);
			Label(item.Name, episode == EpisodeTypes.InfiniteRun ? "Episode_Infinite" : "Episode_" + (int)episode);
		}
	}

	/// <summary>A fixed label of the scene that holds a term of the language file: its font fits the language, its text is the term's.</summary>
	private static void Label(Text text, string term)
	{
		text.gameObject.AddComponent<LocalizationHelper>();
		text.gameObject.AddComponent<PanUILocalize>().Term = term;
	}

	/// <summary>An episode scene: the main camera and the LevelController with its 15 levels.</summary>
	private static void BuildEpisode(int episode)
	{
		var scene = new List<GameObject>();
		GameObject camera = Root("Main Camera", scene, false, typeof(Camera), typeof(Blur), typeof(Camera2DFollow));
		camera.tag = "MainCamera";
		GameObject levels = Root("LevelController", scene, false);
		var levelTransforms = new Transform[15];
		for (int i = 0; i < 15; i++)
		{
			var level = new GameObject("Level" + (i + 1));
			level.transform.SetParent(levels.transform, false);
			level.AddComponent<LevelData>();
			levelTransforms[i] = level.transform;
			if (LevelContent != null) LevelContent(episode, i + 1, level);
		}
		var levelController = levels.AddComponent<LevelController>();
		levelController.Episode = (EpisodeTypes)episode;
		levelController.Levels = levelTransforms;
		levelController.MainCamera = camera.GetComponent<Camera>();
		Wake(scene);
	}

	/// <summary>
	/// The free-run scene: the camera and the InfiniteRunnerController. Its map generator takes copies of the scene's
	/// blocks (InfiniteBlockProvider children "1".."3", a blank block per difficulty with a ceiling to swing from),
	/// entrance (ground), water and tunnel (roof, FinishArea, HideArea, the prize Banana, TunnelEnd, StopArea).
	/// </summary>
	private static void BuildInfinite()
	{
		var scene = new List<GameObject>();
		GameObject camera = Root("Main Camera", scene, false, typeof(Camera), typeof(Blur), typeof(Camera2DFollow));
		camera.tag = "MainCamera";
		GameObject runner = Root("InfiniteRunnerController", scene, false, typeof(InfiniteRunnerController));
		var controller = runner.GetComponent<InfiniteRunnerController>();
		controller.Camera = camera.GetComponent<Camera>();
		// The prefabs are the generator's blank children, put out of play.
		Transform generator = controller.MapGenerator.transform;
		GameObject entrance = generator.Find("enterancePrefab").gameObject, water = generator.Find("waterPrefab").gameObject;
		GameObject tunnel = generator.Find("tunnelPrefab").gameObject;
		entrance.SetActive(false);
		water.SetActive(false);
		tunnel.SetActive(false);
		Box(entrance, "Ground", 0f, -1.4f, 17.3f, 1f, false);
		// GenerateWater scales the water to its section: the top lies at y -4.
		Box(water, "Water", 0f, 0f, 1f / 1.995339f, 0.5f, false, "Water");
		tunnel.AddComponent<InfiniteTunnel>();
		Transform banana = tunnel.transform.Find("prizeBanana");
		banana.name = "Banana";
		banana.gameObject.AddComponent<Banana>();
		banana.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		banana.GetComponent<BoxCollider2D>().size = new Vector2(1f, 60f);
		string[] triggers = { "FinishArea", "HideArea", "TunnelEnd", "StopArea" };
		float[] at = { -16f, -8f, 8f, 16.5f };
		for (int i = 0; i < triggers.Length; i++) Box(tunnel, triggers[i], at[i], 0f, 1f, 60f, true);
		Box(tunnel, "Roof", 0f, 14f, 34.2f, 1f, false);
		Transform provider = generator.Find("BlockProvider");
		for (int episode = 1; episode <= 3; episode++)
		{
			var container = Child(provider, episode.ToString()).AddComponent<InfiniteBlockContainer>();
			int difficulty = 0;
			// Its lists DifficultyZeroBlocks..DifficultyTenBlocks, in order: list i serves difficulty i.
			foreach (FieldInfo f in typeof(InfiniteBlockContainer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (f.FieldType != typeof(List<InfiniteBlock>)) continue;
				GameObject block = Child(container.transform, "Block");
				block.SetActive(false);
				var infiniteBlock = block.AddComponent<InfiniteBlock>();
				infiniteBlock.Episode = episode;
				infiniteBlock.Difficulty = difficulty++;
				infiniteBlock.Length = 1;
				Box(block, "Ceiling", 0f, 14f, 25f, 1f, false);
				((List<InfiniteBlock>)f.GetValue(container)).Add(infiniteBlock);
			}
		}
		Wake(scene);
	}

	private static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	#endregion
}

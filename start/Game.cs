// The host's part, that Unity plays for the real game: boots the app, builds the Gameplay scene from
// the game's classes with blank placeholder sprites (named for what they show), then runs frames
// in a terminal, reads keys and prints what is visible.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
	/// <summary>
	/// Host.Reset comes first: it destroys every object and clears scenes, builders and pressed
	/// keys, so one process can boot again, as the tests do between runs.
	/// </summary>
	public static void Boot(string prefsFile)
	{
		Host.Reset();
		// The file need not exist; a missing one leaves every setting at its default, and each
		// later Save rewrites it.
		PlayerPrefs.Load(prefsFile);

		// the persistent object, as the app's first scene holds it
		GameObject app = new GameObject("AppManager");
		// No scene is loading and none is loaded yet, so this object joins no scene and its
		// behaviours wake at once; unloading Gameplay never destroys it.
		app.AddComponent<ApplicationManager>();
		app.AddComponent<AudioSource>();
		// The clips are blank objects known only by their names.
		app.AddComponent<AudioPlayer>().clips = new[] { "catch_1", "score_1", "disaster_drop_1", "disaster_drop_2" }
			.Select(n => new AudioClip { name = n }).ToArray();

		// The builder must be registered before the load, because LoadSceneAsync runs it at once;
		// a scene without one loads empty.
		Host.Register(SceneLevels.Gameplay.ToString(), BuildGameplay);
		// While the builder runs, every new behaviour waits, so each field set after AddComponent
		// below is already in place when Awake and OnEnable run at the end of the load.
		SceneManager.LoadSceneAsync(SceneLevels.Gameplay.ToString(), LoadSceneMode.Additive);
	}

	static void BuildGameplay()
	{
		GameplayManager gameplay = Make("gameplay", null).AddComponent<GameplayManager>();

		GameObject trolley = Make("trolley", null);
		// Five trolley frames, each with a cart of three bag blocks, so trolley0..trolley4 and
		// trolley2_bag1 and the like are the names Visible shows.
		GameObject[] trolleyFrames = Frames("trolley", 5, trolley.transform, true);
		gameplay.playerItem = trolley.AddComponent<PlayerItem>();
		gameplay.playerItem.sprites = trolleyFrames;
		gameplay.playerItem.carts = Carts(trolleyFrames);

		GameObject bags = Make("bags", null);
		bags.AddComponent<TickTimer>();
		gameplay.bagManager = bags.AddComponent<BagManager>();
		gameplay.bagManager.bags = new BagItem[3];
		for (int i = 0; i < 3; i++)
		{
			// Lane i gets bagIndex i; its falling frames are named lane{i}_bag0..3, the names the
			// tests read the lane from.
			BagItem bag = gameplay.bagManager.bags[i] = Make("lane" + i, bags.transform).AddComponent<BagItem>();
			bag.sprites = Frames("lane" + i + "_bag", 4, bag.transform);
			bag.bagIndex = i;
		}

		// hidden until the passenger walks
		GameObject passenger = Make("passenger", null);
		passenger.AddComponent<TickTimer>();
		GameObject[] passengerFrames = Frames("passenger", 6, passenger.transform, true);
		// Inactive frames drop out of Visible, since FindObjectsOfType skips inactive objects.
		foreach (GameObject frame in passengerFrames) frame.SetActive(false);
		gameplay.passengerManager = passenger.AddComponent<PassengerItem>();
		gameplay.passengerManager.sprites = passengerFrames;
		gameplay.passengerManager.carts = Carts(passengerFrames);

		gameplay.chuteManagerLeft = Chute("chuteLeft");
		gameplay.chuteManagerRight = Chute("chuteRight");
		// One drop animation for each of the three lanes.
		gameplay.dropBagManager = Drops("laneDrop", 3);
		// 0 left, 1 right
		gameplay.chuteDropManager = Drops("chuteDrop", 2);
		gameplay.successManager = Anim("success", 3, null);
		gameplay.failureManager = Anim("failure", 3, null);

		CharacterItem airplane = Anim("airplane", 6, null);
		// The manager's OnEnable subscribes to airplane; that works only because the load defers
		// it until the next line has set the field.
		gameplay.airplaneManager = airplane.gameObject.AddComponent<AirplaneManager>();
		gameplay.airplaneManager.airplane = airplane;

		GameplayHUD hud = gameplay.hud = Make("hud", null).AddComponent<GameplayHUD>();
		hud.score = Make("score", hud.transform).AddComponent<Text>();
		hud.best = Make("best", hud.transform).AddComponent<Text>();
		hud.lives = Make("lives", hud.transform).AddComponent<Text>();
		GameObject bubble = Sprite("speech_bubble", hud.transform);
		// The text sits under the bubble, so hiding the bubble also removes speech=... from
		// Visible, since activeInHierarchy checks the parents.
		hud.speech = Make("speech", bubble.transform).AddComponent<Text>();
		bubble.SetActive(false);
		hud.soundOn = Sprite("sound_on", hud.transform);
		hud.soundOff = Sprite("sound_off", hud.transform);

		// A sprite, so pause_menu shows up in Visible while its object is active.
		gameplay.gameMenuDialog = Sprite("pause_menu", null).AddComponent<GamePauseMenu>();

		gameplay.tutorialManager = Make("tutorial", null).AddComponent<TutorialManager>();
		gameplay.tutorialManager.pages = Frames("tutorial_page", 3, gameplay.tutorialManager.transform);
		// Inactive, its pages stay out of Visible, and its Awake waits until it is first
		// activated.
		gameplay.tutorialManager.gameObject.SetActive(false);

		gameplay.playerController = Make("controller", null).AddComponent<PlayerController>();
	}

	static GameObject Make(string name, Transform parent)
	{
		GameObject made = new GameObject(name);
		// A null parent is allowed and leaves the object at the root.
		made.transform.SetParent(parent);
		return made;
	}

	static GameObject Sprite(string name, Transform parent)
	{
		GameObject sprite = Make(name, parent);
		sprite.AddComponent<SpriteRenderer>();
		return sprite;
	}

	// frames named name0.., each with a cart of three bag blocks when asked
	static GameObject[] Frames(string name, int count, Transform parent, bool carts = false)
	{
		GameObject[] frames = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			frames[i] = Sprite(name + i, parent);
			// The blocks are made without carts, so this recursion goes one level deep:
			// Frames("trolley", 5, t, true) makes 5 frames and 15 blocks.
			if (carts) frames[i].AddComponent<CartItem>().blocks = Frames(name + i + "_bag", 3, frames[i].transform);
		}
		return frames;
	}

	/// <summary>
	/// GetComponent yields null for a frame without a cart, so this is only called on frames built
	/// with carts.
	/// </summary>
	static CartItem[] Carts(GameObject[] frames) => frames.Select(f => f.GetComponent<CartItem>()).ToArray();

	// a frame animation with its timer; the frames come first, so their carts wake before it hides them
	static CharacterItem Anim(string name, int count, Transform parent, bool carts = false)
	{
		GameObject animation = Make(name, parent);
		animation.AddComponent<TickTimer>();
		GameObject[] frames = Frames(name, count, animation.transform, carts);
		// The frames land in sprites after the component exists, which is safe here only during a
		// scene load, when Awake is deferred.
		CharacterItem item = animation.AddComponent<CharacterItem>();
		item.sprites = frames;
		return item;
	}

	static ChuteManager Chute(string name)
	{
		// Four chute frames with carts; ChuteManager.StartAnim sets the bag count on each of these
		// carts.
		CharacterItem chute = Anim(name, 4, null, true);
		ChuteManager manager = chute.gameObject.AddComponent<ChuteManager>();
		manager.chute = chute;
		manager.carts = Carts(chute.sprites);
		return manager;
	}

	static DropBagManager Drops(string name, int count)
	{
		DropBagManager manager = Make(name + "s", null).AddComponent<DropBagManager>();
		// The trailing underscore gives frame names such as laneDrop2_0 and chuteDrop1_2, item
		// first and frame second.
		manager.items = Enumerable.Range(0, count).Select(i => Anim(name + i + "_", 3, manager.transform)).ToArray();
		return manager;
	}

	// the HUD texts, then the names of the visible sprites
	public static string Visible()
	{
		// Both lists follow the order objects were made in, so an unchanged world gives the same
		// string and Main prints only real changes.
		return string.Join(" ", Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name + "=" + t.text)) + " | "
			+ string.Join(" ", Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled).Select(r => r.gameObject.name));
	}

	public static void Main()
	{
		Boot("playerprefs.txt");
		Console.WriteLine("Left/Right move, P pause, S sound, C/M/H menu Continue/Main menu/Help, Q quit");
		string shown = null;
		while (true)
		{
			// Console.KeyAvailable throws when input is redirected, so the redirect test comes
			// first; with redirected input no keys are read and Q cannot quit.
			while (!Console.IsInputRedirected && Console.KeyAvailable)
			{
				ConsoleKey key = Console.ReadKey(true).Key;
				if (key == ConsoleKey.Q) return;
				// The key counts as down only during the next Host.Step, which clears it at its
				// end.
				if (key == ConsoleKey.LeftArrow) Input.Press(KeyCode.LeftArrow);
				if (key == ConsoleKey.RightArrow) Input.Press(KeyCode.RightArrow);
				// Only active objects are found, so P and S reach the HUD only while it shows, and
				// C, M and H the menu only while it is open.
				foreach (GameplayHUD hud in Object.FindObjectsOfType<GameplayHUD>())
				{
					if (key == ConsoleKey.P) hud.PauseButton();
					if (key == ConsoleKey.S) hud.SoundButton();
				}
				foreach (GamePauseMenu menu in Object.FindObjectsOfType<GamePauseMenu>())
				{
					if (key == ConsoleKey.C) menu.ContinueButton();
					if (key == ConsoleKey.M) menu.MainMenuButton();
					if (key == ConsoleKey.H) menu.HelpButton();
				}
			}
			// One frame of 1/30 s game time; the sleep below keeps it near real time.
			Host.Step(1f / 30f);

			// Only names are compared, so a reloaded Gameplay scene keeps the run going, while a
			// MainMenu or HighScores scene ends it.
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				// a scene this code does not hold ends the run
				if (SceneManager.GetSceneAt(i).name != SceneLevels.Gameplay.ToString())
				{
					Console.WriteLine("scene " + SceneManager.GetSceneAt(i).name);
					return;
				}
			}
			string now = Visible();
			// Prints only when the visible state changed since the last print.
			if (now != shown) Console.WriteLine(shown = now);
			Thread.Sleep(33);
		}
	}
}

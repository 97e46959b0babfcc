using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// the engine stand-in is one static world
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test boots the game as the start does and plays it at 20 frames a second
public class GameTests
{
	/// <summary>
	/// Collects everything printed during the test: sounds, analytics events and Debug.Log lines.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Each test instance gets its own empty temp file, so saved settings never leak between tests.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();

	void Boot(int tutorial = 0, int difficulty = 0)
	{
		// Only the tutorial and difficulty are seeded; BestScore and Sound are absent, so they
		// start at 0 and on.
		File.WriteAllText(prefs, "Tutorial=" + tutorial + "\nDifficulty=" + difficulty);
		// Redirected before booting, so output written during the load lands in the log too.
		Console.SetOut(log);
		// Seeding before the boot fixes the sequence of lanes the bags fall in, which the tests'
		// timings rely on.
		UnityEngine.Random.InitState(1);
		Game.Boot(prefs);
	}

	static void Run(float seconds)
	{
		// Run(1) steps 20 frames; Run(2.1f) steps 42, since 2.1f * 20 falls just below 42.
		for (int i = 0; i < seconds * 20; i++) Host.Step(0.05f);
	}

	// steps until the condition holds, for at most 80 seconds of play
	void Until(Func<bool> condition)
	{
		for (int i = 0; !condition(); i++)
		{
			// 1600 steps of 0.05 s is the 80 s limit; a failure prints what showed and the whole
			// log.
			Assert.True(i < 1600, "not seen: " + Game.Visible() + "\n" + log);
			Host.Step(0.05f);
		}
	}

	/// <summary>
	/// Padding with spaces matches whole names only, so trolley1 does not match trolley1_bag0.
	/// </summary>
	static bool Shows(string name) => (" " + Game.Visible() + " ").Contains(" " + name + " ");

	/// <summary>
	/// Throws if no active object has a T.
	/// </summary>
	static T Find<T>() where T : Object => Object.FindObjectsOfType<T>()[0];

	static int Position<T>() where T : BaseItem => Find<T>().GetPosition();

	// the lane of the falling bag, -1 while none shows
	static int Lane()
	{
		// The pattern needs a digit right after lane, so laneDrop names never count as a falling
		// bag.
		Match bag = Regex.Match(Game.Visible(), @"lane(\d)_bag");
		return bag.Success ? int.Parse(bag.Groups[1].Value) : -1;
	}

	static void Press(KeyCode key)
	{
		// The key is read by Update in this one step and cleared at its end.
		Input.Press(key);
		Host.Step(0.05f);
	}

	/// <summary>
	/// Takes one press and one frame for each spot moved.
	/// </summary>
	static void MoveTo(int spot)
	{
		while (Position<PlayerItem>() != spot) Press(Position<PlayerItem>() < spot ? KeyCode.RightArrow : KeyCode.LeftArrow);
	}

	// waits for the next bag, stands under it (or away from it) and waits until it is gone
	void NextBag(bool catchIt = true)
	{
		Until(() => Lane() >= 0);
		// Lane i lies over spot i+1; to miss it, a trolley under lane 0 goes to spot 3, and one
		// under another lane goes to spot 1.
		if (catchIt) MoveTo(Lane() + 1);
		else if (Lane() + 1 == Position<PlayerItem>()) MoveTo(Lane() == 0 ? 3 : 1);
		Until(() => Lane() < 0);
	}

	static void Throw(KeyCode side)
	{
		MoveTo(side == KeyCode.LeftArrow ? 1 : 3);
		// From spot 1 or 3, one more press the same way throws, leaving the trolley at 0 or 4.
		Press(side);
	}

	[Fact]
	public void RoundCountsDownThenThePassengerWalksAndABagFalls()
	{
		Boot();
		Press(KeyCode.RightArrow);
		// The press during the countdown still leaves the trolley at spot 1 once play starts.
		Assert.True(Shows("speech=Get Ready"));
		Run(1);
		Assert.True(Shows("speech=Go!"));
		Run(1.1f);
		Assert.False(Shows("speech_bubble"));
		Assert.True(Shows("trolley1"));
		Assert.True(Shows("passenger0"));
		Run(1);
		Assert.True(Lane() >= 0);
		Assert.True(Shows("passenger1"));
	}

	[Fact]
	public void FirstPlayShowsTheTutorialWithoutPauseThenTheRound()
	{
		Boot(tutorial: 1);
		// One step lets the behaviours start, which brings up the first page.
		Host.Step(0.05f);
		Assert.True(Shows("tutorial_page0"));
		// Ignored: the HUD drops pauses while isTutorial is set.
		Find<GameplayHUD>().PauseButton();
		Run(3);
		Assert.False(Shows("pause_menu"));
		Assert.True(Shows("tutorial_page1"));
		Until(() => Shows("speech=Get Ready"));
		Assert.DoesNotContain("tutorial", Game.Visible());
		// Seeing the tutorial once turns the saved flag off.
		Assert.False(Find<ApplicationManager>().IsTutorialOn());
	}

	[Fact]
	public void ArrowKeysMoveTheTrolleyBetweenWalkingSpots()
	{
		Boot();
		Run(2.1f);
		Press(KeyCode.RightArrow);
		Assert.True(Shows("trolley2"));
		Press(KeyCode.RightArrow);
		// From spot 2, right reaches 3 and left returns to 2.
		Press(KeyCode.LeftArrow);
		Assert.True(Shows("trolley2"));
	}

	[Fact]
	public void ABagOverTheTrolleyIsCaughtAndTheNextFalls()
	{
		Boot();
		NextBag();
		Assert.Contains("sound catch_1", log.ToString());
		// One caught bag fills only the first block of the cart.
		Assert.True(Shows("trolley" + Position<PlayerItem>() + "_bag0"));
		Assert.False(Shows("trolley" + Position<PlayerItem>() + "_bag1"));
		Assert.True(Shows("lives=3"));
		Until(() => Lane() >= 0);
	}

	[Fact]
	public void TheCartHoldsThreeBagsAndDropsAFourth()
	{
		Boot();
		for (int i = 0; i < 3; i++) NextBag();
		Assert.True(Shows("trolley" + Position<PlayerItem>() + "_bag2"));
		NextBag();
		// The fourth bag cannot fit, so it is dropped and costs a life.
		Assert.True(Shows("lives=2"));
		Assert.Matches(@"laneDrop\d_0", Game.Visible());
	}

	[Fact]
	public void ABagElsewhereIsDroppedAndCostsALife()
	{
		Boot();
		Until(() => Lane() >= 0);
		int lane = Lane();
		NextBag(catchIt: false);
		Assert.True(Shows("lives=2"));
		Assert.True(Shows("laneDrop" + lane + "_0"));
		Assert.Contains("sound disaster_drop_1", log.ToString());
		Until(() => Lane() >= 0);
	}

	[Fact]
	public void ThrowingDownAChuteWithThePassengerUnderItScores()
	{
		Boot();
		NextBag();
		// the passenger has walked to 5 and turns back to 4 while the bag goes down the right chute
		Throw(KeyCode.RightArrow);
		Assert.True(Shows("trolley4"));
		Assert.True(Shows("chuteRight0_bag0"));
		Until(() => Shows("success0"));
		// Each delivered bag is worth 20.
		Assert.True(Shows("score=20"));
		Assert.Contains("sound score_1", log.ToString());
		Until(() => Shows("passenger3"));
	}

	[Fact]
	public void ChutesOnlyScoreOverThePassengerAndAnEmptyThrowDoesNothing()
	{
		Boot();
		Run(2.1f);
		Throw(KeyCode.LeftArrow);
		Assert.True(Shows("trolley0"));
		Assert.DoesNotContain("chuteLeft", Game.Visible());
		// the passenger is at 2 when the left chute ends, then at 3 when the right one does
		NextBag();
		Run(2);
		Throw(KeyCode.LeftArrow);
		Until(() => Shows("failure0"));
		Assert.True(Shows("chuteDrop0_0"));
		Assert.True(Shows("lives=2"));
		// the round goes on once, when the longer chute drop ends
		Until(() => Shows("failure2"));
		Until(() => !Shows("failure2"));
		Run(0.1f);
		Assert.True(Shows("chuteDrop0_2"));
		Until(() => Lane() < 0);
		NextBag();
		Run(3);
		Throw(KeyCode.RightArrow);
		Until(() => Shows("failure0"));
		Assert.True(Shows("chuteDrop1_0"));
		Assert.True(Shows("lives=1"));
		Assert.True(Shows("score=0"));
	}

	[Fact]
	public void DeliveredBagsPassTheThresholdAndTheLevelSpeedsUp()
	{
		Boot();
		for (int i = 0; i < 3; i++) NextBag();
		Throw(KeyCode.RightArrow);
		Until(() => Shows("score=60"));
		Assert.Contains("Lvl:1", log.ToString());
		NextBag();
		Throw(KeyCode.LeftArrow);
		Until(() => Shows("score=80"));
		// the next round walks at the level 2 delay, below the starting 1 second
		string delay = Regex.Match(log.ToString(), @"Lvl:2, FR:([\d.]+)").Groups[1].Value;
		// Compares as strings, the same formatting that wrote FR into the log.
		Until(() => Find<PassengerItem>().GetComponent<TickTimer>().tickDelaySec.ToString() == delay);
		Assert.True(float.Parse(delay) < 1f);
	}

	[Fact]
	public void StoredDifficultySetsTheTimingsAndAnUnknownOneIsReset()
	{
		Boot(difficulty: 3);
		Run(3.1f);
		// Difficulty 3 walks faster, so after 3.1 s the passenger is one frame further than at 0.
		Assert.True(Shows("passenger2"));
		Boot(difficulty: 9);
		Run(3.1f);
		Assert.True(Shows("passenger1"));
		// The out-of-range level 9 is stored back as 0.
		Assert.Equal(0, Find<ApplicationManager>().DifficultyLevel);
	}

	[Fact]
	public void PauseStopsPlayAndContinueResumesIt()
	{
		Boot();
		Run(2.1f);
		Find<GameplayHUD>().PauseButton();
		Run(3);
		Assert.True(Shows("pause_menu"));
		// Trolley sprites stay hidden while paused.
		Assert.DoesNotContain("trolley", Game.Visible());
		Find<GamePauseMenu>().ContinueButton();
		Host.Step(0.05f);
		Assert.False(Shows("pause_menu"));
		Assert.True(Shows("trolley1"));
		Assert.True(Shows("passenger0"));
	}

	[Fact]
	public void MainMenuLeavesTheGameAndCountsOnlyTheTimePlayed()
	{
		Boot();
		Run(1);
		Find<GameplayHUD>().PauseButton();
		Run(5);
		Find<GamePauseMenu>().ContinueButton();
		Run(1);
		Find<GameplayHUD>().PauseButton();
		Host.Step(0.05f);
		Find<GamePauseMenu>().MainMenuButton();
		Run(0.2f);
		// Expects about 2 s: the 1 s before the pause plus the 1 s after it, without the 5 s spent
		// paused.
		Assert.Matches(@"analytics GameExited: ExitState=GameQuit, .* GameDuration=2\.", log.ToString());
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Equal("MainMenu", SceneManager.GetSceneAt(0).name);
	}

	[Fact]
	public void HelpReloadsTheGameWithTheTutorial()
	{
		Boot();
		Run(2.1f);
		Find<GameplayHUD>().PauseButton();
		Host.Step(0.05f);
		Find<GamePauseMenu>().HelpButton();
		Run(0.2f);
		Assert.Contains("analytics GameExited: ExitState=GameHelp", log.ToString());
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.True(Shows("tutorial_page0"));
		Assert.True(Find<ApplicationManager>().IsTutorialOn());
	}

	[Fact]
	public void SoundButtonTurnsSoundOffAndTheSettingIsKept()
	{
		Boot();
		Find<GameplayHUD>().SoundButton();
		Host.Step(0.05f);
		Assert.True(Shows("sound_off"));
		Assert.False(Shows("sound_on"));
		// Booting again with the same file shows the sound setting was saved.
		Game.Boot(prefs);
		NextBag(catchIt: false);
		Assert.True(Shows("sound_off"));
		Assert.False(Shows("sound_on"));
		Assert.True(Shows("lives=2"));
		// With sound off, no sound line is printed, not even for the dropped bag.
		Assert.DoesNotContain("sound ", log.ToString());
	}

	[Fact]
	public void LosingTheLastLifeEndsTheGameAndKeepsTheBestScore()
	{
		Boot();
		NextBag();
		Throw(KeyCode.RightArrow);
		Until(() => Shows("score=20"));
		for (int i = 0; i < 3; i++) NextBag(catchIt: false);
		// Losing the last life switches to HighScores, after which it is the only scene.
		Until(() => SceneManager.GetSceneAt(0).name == "HighScores");
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Contains("sound disaster_drop_2", log.ToString());
		Assert.Contains("analytics GameExited: ExitState=GameOver", log.ToString());
		Assert.Equal(20, Find<ApplicationManager>().GetBestScore());
	}

	[Fact]
	public void AnAirplaneFliesPast()
	{
		Boot();
		Until(() =>
		{
			// Keeps moving under each falling bag so no life is lost while waiting for the
			// airplane.
			if (Lane() >= 0 && Lane() + 1 != Position<PlayerItem>()) Input.Press(Lane() + 1 > Position<PlayerItem>() ? KeyCode.RightArrow : KeyCode.LeftArrow);
			return Shows("airplane0");
		});
	}
}

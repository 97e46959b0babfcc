/*
 * Runs one round of the baggage game. OnEnable wires the input, player, bag, chute, passenger and
 * character animations together through their events, and UpdateGameState moves the round between
 * states. Caught bags fill the cart up to max_bags. A throw hands the count to a chute, and when
 * the chute animation ends, the passenger's position decides between scoring (CaughtPassengerBag)
 * and losing a life (DropPassengerBag). Each lost life leads, once its animations finish, to
 * Continue or GameOver. Level progress lowers framerateDelay, the tick delay handed to the bag and
 * passenger animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class GameplayManager : MonoBehaviour {

	public GameplayHUD 		hud;
	public BagManager 		bagManager;
	public PlayerController	playerController;
	public PlayerItem		playerItem;
	public DropBagManager 	dropBagManager;
	public PassengerItem 	passengerManager;
	public ChuteManager		chuteManagerLeft;
	public ChuteManager 	chuteManagerRight;
	public DropBagManager	chuteDropManager;
	public CharacterItem	successManager;
	public CharacterItem	failureManager;
	public AirplaneManager 	airplaneManager;
	public GamePauseMenu 	gameMenuDialog;
	public TutorialManager 	tutorialManager;

	DifficultyLevels	difficultyLevel;

	ApplicationManager 	appManager;
	AudioPlayer 			audioPlayer;

	private GameState gameState;

	/// <summary>
	/// Bags in the player's cart. It is reset to 0 on every throw and on Continue.
	/// </summary>
	private int num_of_bags = 0;
	/// <summary>
	/// Each dropped bag or missed passenger bag takes one life. At 0 or below, the next LoseLife or
	/// LosePassenger goes to GameOver.
	/// </summary>
	private int num_of_lives = 3;
	private int max_bags = 3;
	private int score;
	private int highScore;

	/// <summary>
	/// Points per bag, multiplied by levelIndex. It grows by 10 at each new stage.
	/// </summary>
	private int bagValue = 10;
	
	// level management
	private int levelIndex = 1;
	/// <summary>
	/// Bags delivered in the current level, compared against levelThresholds[levelIndex] after each
	/// delivery.
	/// </summary>
	private int levelBagCount = 0;
	/// <summary>
	/// levelThresholds is the table read during play. thresholds keeps the values built by
	/// CreateThresholds and is the source whenever a new stage rebuilds levelThresholds.
	/// </summary>
	int [] levelThresholds;
	int [] thresholds;

	/// <summary>
	/// Fraction of the table at which a new stage starts. See UpdateDifficultyLevel.
	/// </summary>
	float levelStartFactor = 0.5f;

	// framerate management
	// level 1 delay
	float maxFR = 0.8f;
	// level n delay
	float minFR = 0.15f;
	// (max - min) delay
	float range = 0.65f;

	// Final Framerate
	float framerateDelay = 0.7f;

	/// <summary>
	/// Tick delay passed to the success and failure character animations.
	/// </summary>
	float sfAnim = 0.15f;
	/// <summary>
	/// Half-width of the random jitter added to framerateDelay after each delivery.
	/// CreateDifficulty overwrites it, together with the delay bounds above.
	/// </summary>
	float variance = 0.05f;

	// analytics
	int	totalStages = 1;
	/// <summary>
	/// Analytics counters. totalLevels counts every level-up across all stages, while levelIndex
	/// restarts each stage.
	/// </summary>
	int totalLevels = 1;
	int totalBags = 0;
	int highestBagValue = 10;
	int tutorialCount = 0;
	float gameDuration = 0f;
	/// <summary>
	/// Set from DropBag until LoseLife has been handled. While it is set, a chute that finishes
	/// only hides itself, so a throw already in flight neither scores nor costs a second life.
	/// </summary>
	bool isDropping;
	// the chute drop and the failure animations of a passenger drop both end in LosePassenger
	int passengerDropAnims;

	void Awake()
	{
		CreateThresholds();

		// store the global static items
		GameObject objAppManager = GameObject.Find("AppManager");
		// When no AppManager object exists, one is created with only an ApplicationManager, so
		// audioPlayer stays null. Every audio call below checks for that.
		if(objAppManager == null)
		{
			GameObject appManagerObject = new GameObject("AppManager");
			appManager = appManagerObject.AddComponent<ApplicationManager>();
		}
		else
		{
			appManager = objAppManager.GetComponent<ApplicationManager>();
			audioPlayer = objAppManager.GetComponent<AudioPlayer>();
		}

		// initialise the UI
		gameMenuDialog.gameObject.SetActive(false);
		score = 0;

		// Read once here. The HUD keeps showing this stored best, not the running score.
		highScore = appManager.GetBestScore();
		UpdateHUD();
	}

	void Start()
	{
		hud.SetSound(appManager.IsSoundEnabled);
		// Runs before either branch below starts its coroutine, so the bag and passenger
		// animations are first started with this difficulty's maxFR.
		CreateDifficulty();

		if(appManager.IsTutorialOn())
		{
			// tutorialCount only feeds the exit analytics.
			tutorialCount++;
			UpdateGameState(GameTransitions.StartTutorial);
		}
		else
		{
			UpdateGameState(GameTransitions.StartGame);
		}
	}

	void Update()
	{
		// Game time excludes pauses. The second test stops adding before the float would overflow.
		if(gameState != GameState.Paused &&
			gameDuration < float.MaxValue - Time.deltaTime)
			gameDuration += Time.deltaTime;
	}

	private void OnEnable() {

		playerController.OnGoLeft 			+= PlayerController_OnGoLeft;
		playerController.OnGoRight 			+= PlayerController_OnGoRight;

		// Player positions go straight to the bag manager, without passing through this class.
		playerItem.OnPositionChanged		+= bagManager.OnPlayerPositionChanged;
		playerItem.OnThrowLeft				+= PlayerItem_OnThrowLeft;
		playerItem.OnThrowRight				+= PlayerItem_OnThrowRight;

		bagManager.OnCatchBag				+= BagManager_OnCatchBag;
		bagManager.OnDropBag				+= BagManager_OnDropBag;

		dropBagManager.OnFinishedAnim		+= DropBagManager_OnFinishedAnim;
		chuteManagerLeft.OnFinishedAnim		+= ChuteManagerLeft_FinishedAnim;
		chuteManagerRight.OnFinishedAnim	+= ChuteManagerRight_FinishedAnim;
		chuteDropManager.OnFinishedAnim		+= ChuteDropManager_OnFinishedAnim;

		successManager.OnFinishedAnim		+= SuccessManager_OnFinishedAnim;
		failureManager.OnFinishedAnim		+= FailureManager_OnFinishedAnim;

		gameMenuDialog.OnContinue 			+= GameMenuDialog_OnContinue;
		gameMenuDialog.OnMainMenu 			+= GameMenuDialog_OnMainMenu;
		gameMenuDialog.OnHelp	 			+= GameMenuDialog_OnHelp;

		hud.OnPause							+= Hud_OnPause;
		hud.OnToggleSound					+= Hud_OnToggleSound;
	}

	private void OnDisable() {

		playerController.OnGoLeft 			-= PlayerController_OnGoLeft;
		playerController.OnGoRight 			-= PlayerController_OnGoRight;

		playerItem.OnPositionChanged		-= bagManager.OnPlayerPositionChanged;
		playerItem.OnThrowLeft				-= PlayerItem_OnThrowLeft;
		playerItem.OnThrowRight				-= PlayerItem_OnThrowRight;

		bagManager.OnCatchBag				-= BagManager_OnCatchBag;
		bagManager.OnDropBag				-= BagManager_OnDropBag;

		dropBagManager.OnFinishedAnim		-= DropBagManager_OnFinishedAnim;
		chuteManagerLeft.OnFinishedAnim		-= ChuteManagerLeft_FinishedAnim;
		chuteManagerRight.OnFinishedAnim	-= ChuteManagerRight_FinishedAnim;
		chuteDropManager.OnFinishedAnim		-= ChuteDropManager_OnFinishedAnim;

		successManager.OnFinishedAnim		-= SuccessManager_OnFinishedAnim;
		failureManager.OnFinishedAnim		-= FailureManager_OnFinishedAnim;

		gameMenuDialog.OnContinue 			-= GameMenuDialog_OnContinue;
		gameMenuDialog.OnMainMenu 			-= GameMenuDialog_OnMainMenu;
		gameMenuDialog.OnHelp	 			-= GameMenuDialog_OnHelp;

		hud.OnPause							-= Hud_OnPause;
		hud.OnToggleSound					-= Hud_OnToggleSound;
	}

	public void PlayerController_OnGoLeft() {

		playerItem.GoLeft();
		playerItem.UpdateCart(num_of_bags);
	}

	public void PlayerController_OnGoRight() {

		playerItem.GoRight();
		playerItem.UpdateCart(num_of_bags);
	}

	void PlayerItem_OnThrowLeft()
	{
		Debug.Log("ThrowLeft:" + num_of_bags);
		// A throw with an empty cart does nothing. Otherwise the whole load goes to the chute,
		// which reports the same count back in ChuteManagerLeft_FinishedAnim.
		if(num_of_bags > 0)
		{
			chuteManagerLeft.StartAnim(num_of_bags);
			num_of_bags = 0;
			playerItem.ClearAll();
		}
	}

	void PlayerItem_OnThrowRight()
	{
		Debug.Log("ThrowRight:" + num_of_bags);
		if(num_of_bags > 0)
		{
			chuteManagerRight.StartAnim(num_of_bags);
			num_of_bags = 0;
			playerItem.ClearAll();
		}
	}

	void BagManager_OnCatchBag(int bagIndex)
	{
		Loom.QueueOnMainThread(()=> {

			// increment counter
			num_of_bags++;

			// player can only carry 3 max
			// if there are more than the max
			// then the bag will be dropped
			if(num_of_bags > max_bags)
			{
				// The count is raised before the test, so with max_bags 3 the fourth bag lands
				// here. num_of_bags stays at 4 until Continue clears it.
				DropBag(bagIndex);
				UpdateHUD();
			}
			else
			{
				// hide the bag
				bagManager.HideBag(bagIndex);

				// update the cart
				playerItem.UpdateCart(num_of_bags);

				// prime the bag anim
				bagManager.StartAnim(framerateDelay);

				// play the audio
				if(audioPlayer != null)
				{
					audioPlayer.PlayAudioAtVolume("catch_1", 0.5f);
				}
			}
		});
	}

	void BagManager_OnDropBag(int bagIndex)
	{
		Loom.QueueOnMainThread(()=> {
			DropBag(bagIndex);
			UpdateHUD();
		});
	}

	/// <summary>
	/// Halts the bag, passenger and passenger-drop animations so only the bag-drop animation plays.
	/// Its finish goes to LoseLife through DropBagManager_OnFinishedAnim.
	/// </summary>
	private void DropBag(int bagIndex)
	{
		isDropping = true;
		num_of_lives--;

		// hide the bag
		bagManager.HideBag(bagIndex);
		bagManager.Stop();

		// stop other systems
		passengerManager.Stop();
		chuteDropManager.Stop();

		// play drop anim
		dropBagManager.StartAnim(bagIndex);

		// play the audio
		if(audioPlayer != null)
		{
			audioPlayer.PlayAudioAtVolume("disaster_drop_1", 0.5f);
		}
	}

	void DropBagManager_OnFinishedAnim()
	{
		UpdateGameState(GameTransitions.LoseLife);
		// Cleared only after LoseLife has already run Continue or GameOver.
		isDropping = false;
	}

	void ChuteManagerLeft_FinishedAnim(int bagCount)
	{
		Loom.QueueOnMainThread(()=> {

			if(isDropping)
			{
				chuteManagerLeft.StopAnim();
				chuteManagerLeft.HideAll();
				return;
			}

			// Only passenger positions 0 and 1 count as under the left chute. Any other position
			// is a miss through chute 0.
			int pos = passengerManager.GetPosition();
			if(pos == 0 || pos == 1)
			{
				CaughtPassengerBag(bagCount);
			}
			else
			{
				DropPassengerBag(0);
			}

			UpdateHUD();
		});

	}

	void ChuteManagerRight_FinishedAnim(int bagCount)
	{
		Loom.QueueOnMainThread(()=> {

			if(isDropping)
			{
				chuteManagerRight.StopAnim();
				chuteManagerRight.HideAll();
				return;
			}

			// The right chute needs the passenger at position 4 or 5. Otherwise the miss plays
			// through chute 1.
			int pos = passengerManager.GetPosition();
			if(pos == 4 || pos == 5)
			{
				CaughtPassengerBag(bagCount);
				UpdateHUD();
			}
			else
			{
				DropPassengerBag(1);
				UpdateHUD();
			}
		});
	}

	/// <summary>
	/// The bag manager is paused here, not stopped. That sends Continue down its UnPause branch, so
	/// the same bag resumes.
	/// </summary>
	void CaughtPassengerBag(int count)
	{
		// update cart with bags
		passengerManager.UpdateCart(count);
		bagManager.Pause();

		// stop and deactivate
		passengerManager.Stop();
		passengerManager.Deactivate();

		// success
		successManager.StartAnim(sfAnim);

		// play the audio
		if(audioPlayer != null)
		{
			audioPlayer.PlayAudioAtVolume("score_1", 0.5f);
		}

		// update score
		score += count * (levelIndex * bagValue) + (count * 10);
		// The score line above uses levelIndex before this delivery can raise it. For example, 3
		// bags at levelIndex 1 with bagValue 10 score 3 × 10 + 3 × 10 = 60.
		levelBagCount += count;

		// totalBags stops growing rather than overflow.
		if(totalBags < int.MaxValue-count)
			totalBags += count;
		// check the level
		UpdateDifficultyLevel();
	}

	/// <summary>
	/// Both chutes are stopped and hidden, including the one that just finished, before the drop
	/// animation for chuteIndex (0 left, 1 right) plays next to the failure animation.
	/// </summary>
	void DropPassengerBag(int chuteIndex)
	{
		// decrement lives
		num_of_lives--;
		passengerDropAnims = 2;

		// stop other systems
		bagManager.Stop();
		passengerManager.Stop();

		// deactivate
		passengerManager.Deactivate();
		passengerManager.HideAll();

		// hide artifacts
		chuteManagerLeft.StopAnim();
		chuteManagerLeft.HideAll();

		chuteManagerRight.StopAnim();
		chuteManagerRight.HideAll();

		// play drop anim
		chuteDropManager.StartAnim(chuteIndex);

		// failure
		failureManager.StartAnim(sfAnim);

		// play the audio
		if(audioPlayer != null)
		{
			audioPlayer.PlayAudioAtVolume("disaster_drop_1", 0.5f);
		}
	}

	void ChuteDropManager_OnFinishedAnim()
	{
		Loom.QueueOnMainThread(()=> {
			UpdateGameState(GameTransitions.LosePassenger);
		});
	}

	/// <summary>
	/// A success ends the turn with Continue directly, and no life is lost.
	/// </summary>
	void SuccessManager_OnFinishedAnim()
	{
		Loom.QueueOnMainThread(()=> {
			Debug.Log("Close Success");
			successManager.Stop();
			successManager.HideAll();

			UpdateGameState(GameTransitions.Continue);
		});
	}

	void FailureManager_OnFinishedAnim()
	{
		Loom.QueueOnMainThread(()=> {
			Debug.Log("Close Failure");
			failureManager.Stop();
			failureManager.HideAll();

			UpdateGameState(GameTransitions.LosePassenger);
		});
	}

	#region Game Workflow

	/// <summary>
	/// LoseLife and LosePassenger call this again with Continue or GameOver, so Continue's resets
	/// run synchronously inside the handler that triggered them.
	/// </summary>
	void UpdateGameState(GameTransitions transition)
	{
		switch(transition)
		{
			case GameTransitions.StartTutorial:
				gameState = GameState.Tutorial;
				StartCoroutine(ShowTutorial());
				break;

			case GameTransitions.StartGame:
				gameState = GameState.InProgress;
				StartCoroutine(StartGame());
				break;

			// Deactivating these objects runs their OnDisable, so PassengerItem, for instance,
			// unhooks its tick handler. GameMenuDialog_OnContinue reactivates the same set.
			case GameTransitions.Pause:
				gameState = GameState.Paused;

				playerItem.gameObject.SetActive(false);
				passengerManager.gameObject.SetActive(false);
				bagManager.gameObject.SetActive(false);
				dropBagManager.gameObject.SetActive(false);
				chuteManagerLeft.gameObject.SetActive(false);
				chuteManagerRight.gameObject.SetActive(false);
				chuteDropManager.gameObject.SetActive(false);

				airplaneManager.gameObject.SetActive(false);
				gameMenuDialog.gameObject.SetActive(true);
				break;

			// Clears the cart count and every bag, chute and drop visual. It then restarts the
			// passenger with the current framerateDelay, which UpdateDifficultyLevel may have just
			// lowered.
			case GameTransitions.Continue:
				gameState = GameState.InProgress;

				// reset alls
				num_of_bags = 0;
				playerItem.ClearAll();
				passengerManager.HideAll();
				dropBagManager.HideAll();
				chuteDropManager.HideAll();

				chuteManagerLeft.StopAnim();
				chuteManagerLeft.HideAll();
				chuteManagerRight.StopAnim();
				chuteManagerRight.HideAll();

				// reset state
				gameState = GameState.InProgress;

				// force the next bag to be released
				// IF the bag manager IS NOT paused,
				// OTHERWISE, unpause it (Bag was previously not dropped)
				if(bagManager.isPaused)
				{
					bagManager.UnPause();
				}
				else
				{
					bagManager.StartAnim(framerateDelay);
				}

				passengerManager.StartAnim(framerateDelay);
				break;

			case GameTransitions.LoseLife:
				if(num_of_lives <= 0)
				{
					UpdateGameState(GameTransitions.GameOver);
				}
				else
				{
					UpdateGameState(GameTransitions.Continue);
				}
				break;

			case GameTransitions.LosePassenger:
				// the later of the two animations ends the turn
				if(--passengerDropAnims > 0)
				{
					break;
				}
				if(num_of_lives <= 0)
				{
					UpdateGameState(GameTransitions.GameOver);
				}
				else
				{
					UpdateGameState(GameTransitions.Continue);
				}
				break;

			case GameTransitions.GameOver:
				gameState = GameState.GameOver;
				GameOver();
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// The controller stays disabled through the two one-second countdown steps, so no input moves
	/// the trolley before the passenger and bags start.
	/// </summary>
	IEnumerator StartGame()
	{
		hud.isTutorial = false;

		// hide all at the start
		passengerManager.HideAll();
		bagManager.HideAll();
		dropBagManager.HideAll();
		chuteManagerLeft.HideAll();
		chuteManagerRight.HideAll();
		chuteDropManager.HideAll();
		airplaneManager.HideAll();

		// show the trolley
		playerItem.Initialise();
		playerController.enabled = false;

		// show and game start delay countdown
		hud.speech.transform.parent.gameObject.SetActive(true);
		hud.speech.text = "Get Ready";
		yield return new WaitForSeconds(1f);
		hud.speech.text = "Go!";
		yield return new WaitForSeconds(1f);

		// reset countdown ui
		hud.speech.text = string.Empty;
		hud.speech.transform.parent.gameObject.SetActive(false);

		playerController.enabled = true;

		// start the passengers
		passengerManager.StartAnim(framerateDelay);
		bagManager.StartAnim(framerateDelay);

		// Runs until gameState becomes GameOver.
		StartCoroutine(AnimAirplane());
	}

	/// <summary>
	/// Waits on whatever StartTutorial returns, then clears the tutorial flag so the next load of
	/// this scene skips it, and starts a normal game.
	/// </summary>
	IEnumerator ShowTutorial()
	{
		tutorialManager.gameObject.SetActive(true);
		hud.isTutorial = true;
		
		playerController.enabled = false;
		playerItem.Initialise();

		dropBagManager.HideAll();
		chuteManagerLeft.HideAll();
		chuteManagerRight.HideAll();
		chuteDropManager.HideAll();
		airplaneManager.HideAll();

		yield return tutorialManager.StartTutorial();

		appManager.SetTutorial(false);

		playerController.enabled = true;
		UpdateGameState(GameTransitions.StartGame);
	}

	#endregion

	#region Difficulty/Level

	/// <summary>
	/// Builds 20 rising bag counts per level. The step grows by 2 at indices 5, 10, 12 and 15, and
	/// by 3 at 16. Values run 2, 3, 4, 5, 6, 9, 12...
	/// </summary>
	void CreateThresholds()
	{
		thresholds = new int[20];
		thresholds[0] = 2;
		
		int increment = 1;
		for(int i=1; i<thresholds.Length; i++)
		{
			// The else-if order matters: 10 and 15 match the i % 5 test first. Worked steps: i = 5
			// adds 3 (6 → 9), i = 10 adds 5 (21 → 26), i = 12 adds 7 (31 → 38), i = 15 adds 9 (52
			// → 61) and i = 16 adds 12 (61 → 73). The last value is 109 at i = 19.
			if(i % 5 == 0)
			{
				increment += 2;
			}
			else if (i % 12 == 0 )
			{
				increment += 2;
			}
			else if (i % 16 == 0 )
			{
				
				increment += 3;
			}
			
			thresholds[i] = thresholds[i-1] + increment;
		}

		// levelThresholds starts as a copy, so a later stage can rebuild it from the unchanged
		// thresholds.
		levelThresholds = new int[thresholds.Length];

		for(int i=0; i<thresholds.Length; i++)
		{
			levelThresholds[i] = thresholds[i];
		}
	}

	/// <summary>
	/// Any stored value outside the four cases is reset to 0 and gets its own delays. For Normal,
	/// framerateDelay starts at 0.8 and range is 0.5.
	/// </summary>
	void CreateDifficulty()
	{
		difficultyLevel = (DifficultyLevels) appManager.DifficultyLevel;

		switch(difficultyLevel)
		{
			case DifficultyLevels.Easy:
				maxFR = 1.0f;
				minFR = 0.4f;
				variance = 0.05f;
			break;
			case DifficultyLevels.Normal:
				maxFR = 0.8f;
				minFR = 0.3f;
				variance = 0.04f;
			break;
			case DifficultyLevels.Hard:
				maxFR = 0.6f;
				minFR = 0.2f;
				variance = 0.02f;
			break;
			case DifficultyLevels.Legendary:
				maxFR = 0.4f;
				minFR = 0.1f;
				variance = 0.01f;
			break;
			default:
				appManager.SetDifficultyLevel(0);
				maxFR = 1.0f;
				minFR = 0.3f;
				variance = 0.05f;
			break;
		}

		framerateDelay = maxFR;
		range = maxFR - minFR;
	}

	/// <summary>
	/// Runs once per delivery, so at most one level is gained per delivery. The test is strict and
	/// levelIndex starts at 1, so the first level-up needs more than levelThresholds[1] = 3 bags,
	/// that is 4.
	/// </summary>
	void UpdateDifficultyLevel()
	{
		if(levelBagCount > levelThresholds[levelIndex])
		{
			totalLevels++;
			levelIndex++;

			// if new stage start
			if(levelIndex >= levelThresholds.Length)
			{
				// increment stages
				totalStages++;

				// update bag value
				if(bagValue < int.MaxValue-10)
				{
					bagValue += 10;
				}

				if(bagValue > highestBagValue)
				{
					highestBagValue = bagValue;
				}

				// reset vars
				levelBagCount = 0;
				levelIndex = 0;
				
				// The starting point moves 5% further into the table each stage and falls back to
				// 70% on reaching 100%, where no level would be left to start at.
				levelStartFactor += 0.05f;
				if(levelStartFactor >= 1.0f)
				{
					levelStartFactor = 0.7f;
				}
				// At the first new stage the factor is 0.55, so over 20 entries the start index is a
				// random value from 11 to 19.
				levelIndex = UnityEngine.Random.Range((int) (thresholds.Length * levelStartFactor), thresholds.Length);

				// create list of threshold
				List<int> list = new List<int>();
				for(int i=0; i<thresholds.Length; i++)
				{
					list.Add(thresholds[i]);
				}

				// shuffle the thresholds
				for(int i=0; i<levelThresholds.Length; i++)
				{
					int randomIndex = UnityEngine.Random.Range(0, list.Count);
					levelThresholds[i] = list[randomIndex];
					list.RemoveAt(randomIndex);
				}

				// sort the thresholds
				Array.Sort(levelThresholds);

				// A stage starts 5 bags short of its first threshold. Entering at index 11 (value
				// 31) sets levelBagCount to 26, so 6 more bags are needed to beat 31.
				levelBagCount = levelThresholds[levelIndex] - 5;
				if(levelBagCount < 0)
				{
					levelBagCount = 0;
				}
			}
		}

		// level index sets the framerate
		// to get a smooth cut off point
		// we need a % of difference to be a % of framerate
		framerateDelay = maxFR - (range * ((float)levelIndex / levelThresholds.Length));
		// For Normal, the line above gives 0.8 − 0.5 × (2 / 20) = 0.75 at levelIndex 2, and here
		// up to ±0.04 is added. Because levelIndex tops out at 19, the base delay bottoms out at
		// 0.325, above minFR.
		framerateDelay += UnityEngine.Random.Range(-variance, variance);

		Debug.Log("STG:" + totalStages + ", Lvl:" + levelIndex + ", FR:" + framerateDelay);
	}

	#endregion

	#region Gameplay

	/// <summary>
	/// Saves the score and posts the exit analytics, then asks appManager.SwitchLevel to load
	/// HighScores, passing Gameplay as the second scene name.
	/// </summary>
	void GameOver()
	{
		Debug.Log("GameOver!");

		airplaneManager.StopAnim();
		appManager.SetNewScore(score);

		// play the audio
		if(audioPlayer != null)
		{
			audioPlayer.PlayAudioAtVolume("disaster_drop_2", 0.5f);
		}

		PostGameExitAnalytics("GameOver");
		StartCoroutine(appManager.SwitchLevel(
			SceneLevels.HighScores.ToString(),
			SceneLevels.Gameplay.ToString()));
	}

	/// <summary>
	/// Sends one custom event with the session counters. Game over, quit to menu and help all make
	/// this same call, differing only in exitState.
	/// </summary>
	void PostGameExitAnalytics(string exitState)
	{
		string eventName = AnalyticEvents.GameExited.ToString();
		Dictionary<string, object> eventData = new Dictionary<string,object>();
		eventData.Add(AnalyticKeys.ExitState.ToString(), exitState);
		eventData.Add(AnalyticKeys.StageReached.ToString(), totalStages);
		eventData.Add(AnalyticKeys.LevelReached.ToString(), totalLevels);
		eventData.Add(AnalyticKeys.BagsCaught.ToString(), totalBags);
		eventData.Add(AnalyticKeys.Score.ToString(), score);
		eventData.Add(AnalyticKeys.FinalFR.ToString(), framerateDelay);
		eventData.Add(AnalyticKeys.FinalBV.ToString(), highestBagValue);
		eventData.Add(AnalyticKeys.TutorialCount.ToString(), tutorialCount);
		eventData.Add(AnalyticKeys.GameDuration.ToString(), gameDuration);
		eventData.Add(AnalyticKeys.DifficultyLevel.ToString(), difficultyLevel.ToString());

		Analytics.CustomEvent(eventName, eventData);
	}

	/// <summary>
	/// The loop condition is tested only after each 20 to 60 second wait.
	/// </summary>
	IEnumerator AnimAirplane()
	{
		airplaneManager.StopAnim();
		while(gameState != GameState.GameOver)
		{
			float random = UnityEngine.Random.Range(20f, 60f);
			yield return new WaitForSeconds(random);
			airplaneManager.StartAnim();
		}

		airplaneManager.StopAnim();
	}

	#endregion

	#region HUD
	void UpdateHUD()
	{
		hud.UpdateScore(score);
		hud.UpdateHighScore(highScore);
		hud.UpdateLives(num_of_lives);
	}

	#endregion

	#region Menu Delegates

	void GameMenuDialog_OnMainMenu()
	{
		Loom.QueueOnMainThread(()=> {

			PostGameExitAnalytics("GameQuit");
			StartCoroutine(appManager.SwitchLevel(
				SceneLevels.MainMenu.ToString(),
				SceneLevels.Gameplay.ToString()));
		});
	}

	/// <summary>
	/// Reactivates the objects Pause hid, which runs their OnEnable subscriptions again.
	/// </summary>
	void GameMenuDialog_OnContinue()
	{
		Loom.QueueOnMainThread(()=> {
			gameState = GameState.InProgress;
			gameMenuDialog.gameObject.SetActive(false);

			playerItem.gameObject.SetActive(true);
			passengerManager.gameObject.SetActive(true);
			bagManager.gameObject.SetActive(true);
			dropBagManager.gameObject.SetActive(true);
			chuteManagerLeft.gameObject.SetActive(true);
			chuteManagerRight.gameObject.SetActive(true);
			chuteDropManager.gameObject.SetActive(true);
			airplaneManager.gameObject.SetActive(true);

		});
	}

	/// <summary>
	/// Turns the tutorial flag back on and reloads Gameplay, so Start takes the tutorial branch.
	/// </summary>
	void GameMenuDialog_OnHelp()
	{
		Loom.QueueOnMainThread(()=> {
			
			PostGameExitAnalytics("GameHelp");
			appManager.SetTutorial(true);
			StartCoroutine(appManager.SwitchLevel(
				SceneLevels.Gameplay.ToString(),
				SceneLevels.Gameplay.ToString()));
		});
	}

	void Hud_OnPause()
	{
		Loom.QueueOnMainThread(()=> {
			UpdateGameState(GameTransitions.Pause);
		});
	}

	void Hud_OnToggleSound()
	{
		Loom.QueueOnMainThread(()=> {
			appManager.ToggleSound();
			hud.SetSound(appManager.IsSoundEnabled);
		});
	}

	#endregion

}

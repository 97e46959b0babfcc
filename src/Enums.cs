/// <summary>
/// Enums for game states, state transitions, difficulty levels, scene names and analytics event
/// names and keys; scene names double as scene identifiers through ToString.
/// </summary>
public enum GameState { Tutorial, InProgress, Paused, GameOver }

public enum GameTransitions { StartTutorial, StartGame, Pause, Continue, LoseLife, LosePassenger, GameOver }

// stored as int 0-3
public enum DifficultyLevels { Easy, Normal, Hard, Legendary }

public enum SceneLevels { MainMenu, Gameplay, HighScores }

public enum AnalyticEvents { GameExited }

public enum AnalyticKeys { ExitState, StageReached, LevelReached, BagsCaught, Score, FinalFR, FinalBV, TutorialCount, GameDuration, DifficultyLevel }

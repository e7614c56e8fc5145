/*
 * Plays the game through the example host and checks both the static GameData and the text screen
 * that Program prints. Each test builds a scene with Start, or runs Program.Main on typed input
 * with Run, then sends commands; each Command call runs its frames plus one more second, so
 * animations have ended before the screen is read. Helpers turn board cells (column i, row j from
 * the top) into tap coordinates and flatten GameData's boards a row at a time, the order Shown
 * reads the printed board in, so the two lists compare directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using UnityEngine;
using Xunit;

//The game's state is static, so the tests run one at a time, each with a save folder of its own
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
	private const string usage = "usage: tap X Y | hold X Y | press NAME [ARG] | wait S | quit\n";
	/// <summary>
	/// Collects what the game writes while a test calls Command directly, such as the "sound:"
	/// lines; Run points the console at a writer of its own.
	/// </summary>
	private readonly StringWriter console = new StringWriter ();

	/// <summary>
	/// Besides resetting GameData, each test gets a new empty save folder, so no earlier test's
	/// save is loaded, and the screen size that one test changes.
	/// </summary>
	public GameTests () {
		Fresh ();
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		Screen.width = 1080;
		Screen.height = 1920;
		Console.SetOut (console);
	}

	//GameData as at a new start of the program: its defaults, taken before any test plays
	private static readonly Dictionary<FieldInfo, object> defaults = typeof (GameData).GetFields ().ToDictionary (f => f, f => f.GetValue (null));

	/// <summary>
	/// Each field gets its default back; an array field is taken as a two-dimensional board and
	/// replaced by a new empty one of the same two lengths, so a board a test filled in place is
	/// not carried into the next test.
	/// </summary>
	private static void Fresh () {
		foreach (var field in defaults) {
			var board = field.Value as Array;
			field.Key.SetValue (null, board == null ? field.Value : Array.CreateInstance (board.GetType ().GetElementType (), board.GetLength (0), board.GetLength (1)));
		}
	}

	/// <summary>
	/// wait 0 runs no frames itself, so Game.Start runs on the first of the second of frames that
	/// Command adds.
	/// </summary>
	private static string Start () {
		Engine.BuildScene ();
		return Program.Command ("wait 0");
	}

	/// <summary>
	/// Main builds the scene itself and reads lines until quit or the input's end; the result holds
	/// every screen and sound line printed, from the opening screen on.
	/// </summary>
	private static string Run (string input) {
		var output = new StringWriter ();
		Console.SetIn (new StringReader (input));
		Console.SetOut (output);
		Program.Main ();
		return output.ToString ();
	}

	//A tile's middle on the 8 column board
	private static string Tap (int i, int j) {
		// Column i's middle is x = i - 3.5 and row j's is y = 6.5 - j: cell (0, 0) taps -3.5 6.5
		// and cell (7, 11) taps 3.5 -4.5.
		return Program.Command (FormattableString.Invariant ($"tap {i - 3.5f} {6.5f - j}"));
	}

	private static string Swap ((int i, int j) a, (int i, int j) b) {
		Tap (a.i, a.j);
		return Tap (b.i, b.j);
	}

	/// <summary>
	/// Cell (i, j) lands at index j * columns + i, so for 8 columns n % 8 and n / 8 give it back; a
	/// null cell becomes an empty string.
	/// </summary>
	private static List<string> Board<T> (T[,] board, int columns = 8) {
		var names = new List<string> ();
		for (int j = 0; j < Constants.MaxRows; j++) {
			for (int i = 0; i < columns; i++) {
				names.Add ("" + board [i, j]);
			}
		}
		return names;
	}

	//The tiles of the printed board, a row at a time from the top
	private static List<string> Shown (string screen) {
		// Board rows open with their y label, a number such as 6.5 or -4.5, which the first word
		// skips; empty cells vanish in the split, so a row with a gap comes out shorter.
		return screen.Split ('\n').Where (l => l.Length > 0 && (char.IsDigit (l [0]) || l [0] == '-'))
			.SelectMany (l => l.Split (' ', StringSplitOptions.RemoveEmptyEntries).Skip (1)).ToList ();
	}

	private static (int i, int j) Find (string name) {
		int n = Board (GameData.solution).IndexOf (name);
		return (n % 8, n / 8);
	}

	//Swaps the peek solution's tiles into place until the level is complete
	private static string Solve () {
		string screen = "";
		// Cells are set in order like a selection sort: those before n already match, so the
		// wanted tile is looked for only after n. "[LevelComplete" opens both level-complete
		// canvases, so either stops the loop.
		for (int n = 0; n < 96 && !screen.Contains ("[LevelComplete"); n++) {
			// Both boards are read afresh each turn because each swap changes GameData.solution.
			List<string> board = Board (GameData.solution), peek = Board (GameData.peekSolution);
			if (board [n] != peek [n]) {
				int m = board.FindIndex (n + 1, name => name == peek [n]);
				screen = Swap ((n % 8, n / 8), (m % 8, m / 8));
			}
		}
		return screen;
	}

	[Fact]
	public void NewGameDrawsLevelOneAndSavesIt () {
		Start ();
		Assert.Equal ((1, 8, 12), (GameData.level, GameData.maxColumns, GameData.maxRows));
		// Sorting both lists shows the board holds the same tiles as the peek solution.
		Assert.Equal (Board (GameData.peekSolution).OrderBy (s => s), Board (GameData.solution).OrderBy (s => s));
		Assert.Equal ("w_g_g_w", GameData.peekSolution [4, 7]);
		Assert.Equal ("w_b_b_w", GameData.peekSolution [3, 6]);
		Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, "save.txt")));
	}

	[Fact]
	public void SavedGameGoesOnAndAnotherWidthGetsANewLevel () {
		string first = Run ("tap -3.5 6.5\ntap 3.5 -4.5\nquit\n");
		// After Fresh only the save file remains, so the new run's first screen must equal the
		// last screen of the first run.
		Fresh ();
		string again = Run ("quit\n");
		Assert.EndsWith (again, first);

		Fresh ();
		// With this width the saved 8-column level is not used: an 11-column level is drawn, and
		// with null shown as an empty string no cell is empty.
		Screen.width = 1440;
		Run ("quit\n");
		Assert.Equal (11, GameData.maxColumns);
		Assert.DoesNotContain ("", Board (GameData.solution, 11));
	}

	[Fact]
	public void TapSelectsATileAndTapAnotherSwapsThem () {
		Start ();
		var a = Find ("w_b_b_w");
		var b = a == (0, 0) ? (1, 0) : (0, 0);
		string nameB = GameData.solution [b.Item1, b.Item2];
		Assert.Contains ("w_b_b_w_sel", Tap (a.i, a.j));
		Tap (b.Item1, b.Item2);
		Assert.Equal ((nameB, "w_b_b_w"), (GameData.solution [a.i, a.j], GameData.solution [b.Item1, b.Item2]));
	}

	[Fact]
	public void HoldSelectsAJoinedSectionAndATapMovesItAsOne () {
		Start ();
		Swap (Find ("w_b_b_w"), (0, 0));
		Swap (Find ("w_b_w_b"), (1, 0));
		// The two joined tiles now sit at (0, 0) and (1, 0); holding the first selects both.
		string screen = Program.Command ("hold -3.5 6.5");
		Assert.Equal (new [] { "w_b_b_w_sel", "w_b_w_b_sel" }, Shown (screen).Take (2));
		screen = Tap (3, 5);
		// Cell (3, 5) is flattened index 5 * 8 + 3 = 43, so the pair lands at 43 and 44.
		Assert.Equal (new [] { "w_b_b_w", "w_b_w_b" }, Shown (screen).Skip (5 * 8 + 3).Take (2));
		Assert.Equal (Board (GameData.solution), Shown (screen));
	}

	[Fact]
	public void SolvingLevelOneShowsLevelCompleteAndATapDrawsLevelTwo () {
		Start ();
		string screen = Solve ();
		Assert.Contains ("[LevelCompleteNoPeek] Level 1 Complete, No Peeks Used!  1 Peek Earned, 4 Peeks Remaining", screen);
		// Three peeks at the start plus the one earned gives 4.
		Assert.Equal ((2, 4), (GameData.level, GameData.peekCount));
		List<string> levelOne = Board (GameData.peekSolution);
		screen = Tap (0, 0);
		Assert.DoesNotContain ("[LevelComplete", screen);
		Assert.Equal (2, GameData.level);
		Assert.NotEqual (levelOne, Board (GameData.peekSolution));
		Assert.Equal (Board (GameData.solution), Shown (screen));
	}

	[Fact]
	public void ALineItCannotReadPrintsUsageAndChangesNothing () {
		Start ();
		string screen = Tap (0, 0);
		// Each line fails before any frame runs, so the screen stays as it was; PeekYes and
		// OptionsClose fail because their canvases are closed.
		foreach (string line in new [] { "", "jump 1 2", "tap 1", "hold x 2", "wait", "press Nothing", "press PeekYes", "press OptionsClose" }) {
			Assert.Equal (usage, Program.Command (line));
		}
		Assert.Equal (screen, Program.Show ());
		Program.Command ("tap 1 -6.5");
		// The options menu is open, but x cannot be converted to OptionsDifficulty's int.
		Assert.Equal (usage, Program.Command ("press OptionsDifficulty x"));
		Assert.Equal (0, GameData.difficulty);
	}

	[Fact]
	public void OptionsCloseBackToTheGameAndToLevelComplete () {
		Start ();
		Assert.Contains ("[OptionsMenu]", Program.Command ("tap 1 -6.5"));
		Assert.Contains ("[OptionsMenu]", Program.Command ("press OptionsDifficulty 2"));
		Assert.DoesNotContain ("[OptionsMenu]", Program.Command ("press OptionsClose"));
		Assert.Contains ("_sel", Tap (0, 0));
		Tap (0, 0);
		Solve ();
		Assert.Equal (11, GameData.level);
		// The options menu over the level-complete screen hides it; closing brings it back without
		// moving to another level.
		string screen = Program.Command ("tap 1 -6.5");
		Assert.Contains ("[OptionsMenu]", screen);
		Assert.DoesNotContain ("[LevelComplete", screen);
		Assert.Contains ("[LevelCompleteNoPeek] Level 1 Complete", Program.Command ("press OptionsClose"));
		Assert.Equal (11, GameData.level);
	}

	[Fact]
	public void LevelSelectDrawsAValidLevelOnYes () {
		Start ();
		List<string> levelOne = Board (GameData.peekSolution);
		// Levels up to the higher of highestLevel and level, here 3, are taken, so 0 and 4 are
		// refused, as are the empty and unnumbered entries.
		GameData.highestLevel = 3;
		Program.Command ("tap 1 -6.5");
		Assert.Contains ("[LevelSelect]", Program.Command ("press OptionsLevelSelect"));
		foreach (string typed in new [] { "", "0", "4", "two" }) {
			Assert.Contains ("[LevelSelect]", Program.Command ("press LevelSelectEnter " + typed));
		}
		Assert.Contains ("[LevelSelectConfirm] Play Level 3?", Program.Command ("press LevelSelectEnter 3"));
		Assert.DoesNotContain ("[", Program.Command ("press LevelSelectNo"));
		Program.Command ("tap 1 -6.5");
		Program.Command ("press OptionsLevelSelect");
		Assert.DoesNotContain ("[", Program.Command ("press LevelSelectBack"));
		Assert.Equal (1, GameData.level);

		Program.Command ("tap 1 -6.5");
		Program.Command ("press OptionsLevelSelect");
		Program.Command ("press LevelSelectEnter 3");
		string screen = Program.Command ("press LevelSelectYes");
		Assert.Equal (3, GameData.level);
		Assert.NotEqual (levelOne, Board (GameData.peekSolution));
		Assert.Equal (Board (GameData.solution), Shown (screen));
	}

	[Fact]
	public void HelpAndAboutOpenFromOptionsAndCloseBackToIt () {
		Start ();
		Program.Command ("tap 1 -6.5");
		Assert.Contains ("[HelpText]", Program.Command ("press OptionsHelp"));
		Assert.Contains ("[OptionsMenu]", Program.Command ("press HelpClose"));
		Assert.Contains ("[AboutText] " + Constants.copyright, Program.Command ("press OptionsAbout"));
		Assert.Contains ("[OptionsMenu]", Program.Command ("press AboutClose"));
	}

	[Fact]
	public void PeekCountsDownShowsTheSolutionForASecondAndSpendsAPeek () {
		Start ();
		List<string> board = Board (GameData.solution);
		Assert.Contains ("[PeekDialogue] 3 Peeks Remaining", Program.Command ("tap -1 -6.5"));
		// Each Command adds a second of frames: after PeekYes the countdown shows 2, wait 1's two
		// seconds reach the peek, and one more second ends it.
		Assert.Contains ("[PeekCountdown] Solution Peek in 2", Program.Command ("press PeekYes"));
		Assert.Equal (Board (GameData.peekSolution), Shown (Program.Command ("wait 1")));
		Assert.Equal (board, Shown (Program.Command ("wait 0")));
		Assert.Contains ("_sel", Tap (0, 0));
		Fresh ();
		// A fresh start loads the save, which keeps the spent peek.
		Start ();
		Assert.Equal ((2, true), (GameData.peekCount, GameData.peekUsed));
	}

	[Fact]
	public void IconsOpenTheirDialoguesAndCancelGoesBackToTheGame () {
		Start ();
		Program.Command ("tap -1 -6.5");
		Assert.DoesNotContain ("[", Program.Command ("press PeekCancel"));
		Assert.Equal ((3, false), (GameData.peekCount, GameData.peekUsed));
		GameData.peekCount = 0;
		Assert.Contains ("[PeekFail]", Program.Command ("tap -1 -6.5"));
		Assert.DoesNotContain ("[", Program.Command ("press PeekFailCancel"));
		Assert.Contains ("_sel", Tap (0, 0));
	}

	[Fact]
	public void RestartsDrawTheBoardAgain () {
		Start ();
		Program.Command ("tap -1 -6.5");
		string screen = Program.Command ("press PeekRestartPartial");
		// A partial restart spends a peek; the cells marked in partialFlags must hold the peek
		// solution's tiles.
		Assert.Equal (2, GameData.peekCount);
		Assert.Equal (Board (GameData.partialSolution), Shown (screen));
		for (int n = 0; n < 96; n++) {
			if (GameData.partialFlags [n % 8, n / 8]) {
				Assert.Equal (GameData.peekSolution [n % 8, n / 8], GameData.solution [n % 8, n / 8]);
			}
		}

		Program.Command ("tap -1 -6.5");
		string fresh = Program.Command ("press PeekRestartFull");
		Assert.NotEqual (Shown (screen), Shown (fresh));
		// A full restart stays on level 1 and spends no peek.
		Assert.Equal ((1, 2), (GameData.level, GameData.peekCount));
		GameData.peekCount = 0;
		Program.Command ("tap -1 -6.5");
		Assert.NotEqual (Shown (fresh), Shown (Program.Command ("press PeekFailRestart")));
		Assert.Equal (1, GameData.level);
	}

	[Fact]
	public void SoundOffAndTheDarkColourScheme () {
		Start ();
		Tap (0, 0);
		Assert.Contains ("sound: TileSelectSound", console.ToString ());
		Program.Command ("tap 1 -6.5");
		Assert.Contains ("[OptionsMenu]", Program.Command ("press OptionsSound"));
		Program.Command ("press OptionsClose");
		Tap (1, 0);
		Tap (2, 0);
		// Sound was turned off before the two later taps, so only the first select sound was
		// written.
		Assert.Equal ("sound: TileSelectSound\n", console.ToString ());

		Program.Command ("tap 1 -6.5");
		// The colour scheme reloads the scene; the rebuilt level shows tile names in the dark
		// scheme.
		string screen = Program.Command ("press OptionsColorScheme 1");
		Assert.DoesNotContain ("[", screen);
		Assert.Contains ("k_k_k_k", screen);
		Assert.DoesNotContain ("w_w_w_w", screen);
		Fresh ();
		// Both settings were saved, so a fresh start reads them back.
		Start ();
		Assert.Equal ((false, 1), (GameData.soundFXOn, GameData.colorScheme));
	}
}

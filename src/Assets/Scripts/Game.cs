/*
 * Runs one level of a tile-swapping line puzzle. Start sizes the board from the screen's aspect
 * ratio, loads GameData or generates a level by drawing colored rectangle outlines into
 * GameData.solution, keeps solved and partly solved copies for peeks and restarts, scrambles it
 * and builds one sprite per cell. Update drives a GameState machine: in Playing, taps select a
 * tile or, after a long press, a linked section, and a second tap animates a swap that is then
 * committed to Tiles and GameData and saved. OnGUI opens the canvas for each state; Update waits
 * for it to close, reads GameData button flags and picks the next state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts;

/// <summary>
/// Unity calls Start, Update and OnGUI on this component. Board state lives in GameData and in the
/// arrays below, all indexed [column, row], with row 0 at the top of the screen.
/// </summary>
public class Game : MonoBehaviour {

	/// <summary>
	/// Canvases, texts and sounds are found by name in Start; OnGUI shows each canvas and Update
	/// polls for it being disabled again.
	/// </summary>
	private GameObject MenuOptions;
	private GameObject LevelComplete, LevelCompleteText, LevelCompleteSound;
	private GameObject LevelCompleteNoPeek, LevelCompleteTextNoPeek;
	private GameObject PeekDialogue, PeekDialogueCount;
	private GameObject PeekFail, PeekCountdown, PeekCountdownText;
	/// <summary>
	/// Remembers which completion canvas was shown, so OnGUI can reshow the same one after the
	/// player comes back from the options menu.
	/// </summary>
	private bool completeNoPeek;
	private GameObject LevelSelect, LevelSelectConfirm, LevelSelectConfirmQuestion;
	private GameObject HelpText, AboutText, AboutTextMessage1;
	private GameObject TileSelectSound, TileMoveSound;
	/// <summary>
	/// Board size in cells. maxColumns can be 1 or 3 above Constants.MaxColumns on screens with a
	/// lower height-to-width ratio, which is why the arrays below are sized MaxColumns + 3.
	/// </summary>
	private int maxColumns, maxRows;
	/// <summary>
	/// 0.5 when the column count is odd, so getX and getI can centre the board on x = 0 with
	/// half-cell shifts.
	/// </summary>
	private float columnOffset;
	/// <summary>
	/// Set by the first tap, which picks a tile or a long-press section anchor; selI and selJ hold
	/// that cell until the second tap.
	/// </summary>
	private bool tileSelected;
	private int selI, selJ;
	/// <summary>
	/// Target positions, at z -1, for the selected tile and the tile it trades places with. The
	/// animation ends once TileSel (and, for single moves, TileSwap) is within 0.1 of its target.
	/// </summary>
	private Vector3 destSel, destSwap;
	private Tile TileSel, TileSwap;
	/// <summary>
	/// Multiplied by Time.deltaTime to give the Lerp fraction for each frame of an animation.
	/// </summary>
	private float AnimSpeed;
	/// <summary>
	/// Makes the sprite changes at the start of an animation happen only on its first frame.
	/// </summary>
	private bool animStarted;
	/// <summary>
	/// Blank placeholders drawn at the two origin cells during a single swap.
	/// </summary>
	private GameObject TempGOSel, TempGOSwap;
	/// <summary>
	/// Live tiles by current cell. Every swap changes both these entries and GameData.solution, so
	/// the two stay in step.
	/// </summary>
	private Tile[,] Tiles = new Tile[Constants.MaxColumns + 3, Constants.MaxRows];
	/// <summary>
	/// Inactive sprites of the solved layout, switched on in place of Tiles during a peek.
	/// </summary>
	private Tile[,] PeekTiles = new Tile[Constants.MaxColumns + 3, Constants.MaxRows];
	/// <summary>
	/// Blank placeholders per cell during a mass move, destroyed when the move ends.
	/// </summary>
	private GameObject[,] MovedTiles = new GameObject[Constants.MaxColumns + 3, Constants.MaxRows];
	/// <summary>
	/// Cells of the long-press section found by SelectSection; the mass move and its swaps read
	/// these flags.
	/// </summary>
	private bool[,] sectionMove = new bool[Constants.MaxColumns + 3, Constants.MaxRows];
	private GameState gameState;
	/// <summary>
	/// menuFromPlaying says whether options were opened during play (return to Playing) or from the
	/// completion screen (return to End). endFromPlaying is true only when End was reached by
	/// solving, which makes OnGUI award the result and advance the level.
	/// </summary>
	private bool menuFromPlaying, endFromPlaying;
	/// <summary>
	/// Seconds left of the current peek and of the countdown before it.
	/// </summary>
	private float peekTimer, peekCountdownTimer;
	private bool peekVisible;
	/// <summary>
	/// Level at scene start. The End branch of OnGUI only awards and advances while GameData.level
	/// still equals it.
	/// </summary>
	private int lastLevel;
	/// <summary>
	/// Set during generation: multiColor once any color has been recorded, intersect once a new
	/// rectangle crosses an earlier line. Both stay set for the rest of generation.
	/// </summary>
	private bool multiColor, intersect;
	/// <summary>
	/// Which of color1, color2 and color3 a drawn rectangle has used.
	/// </summary>
	private bool[] rectColors;
	private Sprite backgroundAnimSprite, backgroundSprite;
	/// <summary>
	/// Resource names and edge color characters for the active color scheme, picked in Start from
	/// the Constants arrays by GameData.colorScheme.
	/// </summary>
	private string menuIcon, peekIcon;
	private string backgroundTile, backgroundAnimTile, blankTile;
	private char backgroundColor, color1, color2, color3;
	private Color gameFontColor;

	//tile resizing and mass move variables
	private bool longPressWait, longPressDone;
	/// <summary>
	/// longPressTime counts down 0.5 s while a press rests on one tile. longPressTotal sums how
	/// long the button has been held and separates a tap (under 0.5 s) from a long press.
	/// </summary>
	private float longPressTime, longPressTotal;
	/// <summary>
	/// longSelI/J is the long-press anchor and longMin/Max is the section's bounding box.
	/// longOffsetI/J is the cell shift from each section tile to its destination (source minus
	/// destination).
	/// </summary>
	private int longSelI, longSelJ, longMinI, longMinJ, longMaxI, longMaxJ, longOffsetI, longOffsetJ;

	// Use this for initialization
	void Start () {
		gameState = GameState.Start;
		AnimSpeed = 15.0f;
		longPressTotal = 0.0f;
		MenuOptions = GameObject.Find("OptionsMenu");
		// Every dialog canvas starts hidden; OnGUI enables the one that matches the current state.
		MenuOptions.GetComponent<Canvas>().enabled = false;
		LevelComplete = GameObject.Find("LevelComplete");
		LevelComplete.GetComponent<Canvas>().enabled = false;
		LevelCompleteText = GameObject.Find("LevelCompleteText");
		LevelCompleteSound = GameObject.Find("LevelCompleteSound");
		LevelCompleteNoPeek = GameObject.Find("LevelCompleteNoPeek");
		LevelCompleteNoPeek.GetComponent<Canvas>().enabled = false;
		LevelCompleteTextNoPeek = GameObject.Find("LevelCompleteTextNoPeek");
		PeekDialogue = GameObject.Find("PeekDialogue");
		PeekDialogue.GetComponent<Canvas>().enabled = false;
		PeekDialogueCount = GameObject.Find("PeekDialogueCount");
		PeekFail = GameObject.Find("PeekFail");
		PeekFail.GetComponent<Canvas>().enabled = false;
		PeekCountdown = GameObject.Find("PeekCountdown");
		PeekCountdown.GetComponent<Canvas>().enabled = false;
		PeekCountdownText = GameObject.Find("PeekCountdownText");
		LevelSelect = GameObject.Find("LevelSelect");
		LevelSelect.GetComponent<Canvas>().enabled = false;
		LevelSelectConfirm = GameObject.Find("LevelSelectConfirm");
		LevelSelectConfirm.GetComponent<Canvas>().enabled = false;
		LevelSelectConfirmQuestion = GameObject.Find("LevSelConfQuestion");
		HelpText = GameObject.Find("HelpText");
		HelpText.GetComponent<Canvas>().enabled = false;
		AboutText = GameObject.Find("AboutText");
		AboutText.GetComponent<Canvas>().enabled = false;
		AboutTextMessage1 = GameObject.Find("AboutTextMessage1");
		AboutTextMessage1.GetComponent<Text>().text = Constants.copyright;
		TileSelectSound = GameObject.Find("TileSelectSound");
		TileMoveSound = GameObject.Find("TileMoveSound");
		maxColumns = Constants.MaxColumns;
		maxRows = Constants.MaxRows;
		float width = Screen.width;
		float res = Screen.height / width;
		// Height over width picks the column count. For example, 768x1024 gives 1.33 and adds 3
		// columns, 1200x1920 gives 1.6 and adds 1, and 1080x1920 gives 1.78 and adds none.
		if (res < 1.34f) {
			maxColumns += 3;
		} else if (res < 1.7f) {
			maxColumns += 1;
		}
		// An odd count needs a half-cell shift so tiles straddle x = 0; for example, 9 columns
		// span x = -4.5 to 3.5.
		if (maxColumns % 2 > 0) {
			columnOffset = 0.5f;
		} else {
			columnOffset = 0.0f;
		}

		//Get GameData
		GetAllData ();

		// GetAllData has just run, so level, colorScheme and levelDrawn hold the saved values,
		// with levelDrawn cleared if the saved board size differs.
		lastLevel = GameData.level;
		int colorScheme = GameData.colorScheme;
		Camera.main.backgroundColor = Constants.gameBgColor [colorScheme];
		menuIcon = Constants.menuIcon [colorScheme];
		peekIcon = Constants.peekIcon [colorScheme];
		backgroundTile = Constants.backgroundTile [colorScheme];
		backgroundAnimTile = Constants.backgroundAnimTile [colorScheme];
		blankTile = Constants.blankTile [colorScheme];
		backgroundColor = Constants.backgroundColor [colorScheme];
		color1 = Constants.color1 [colorScheme];
		color2 = Constants.color2 [colorScheme];
		color3 = Constants.color3 [colorScheme];
		gameFontColor = Constants.gameFontColor [colorScheme];

		float x = maxColumns, y;
		x /= 8.0f;
		x -= 0.25f;
		// The menu icon sits at x = maxColumns/8 - 0.25 and the peek icon at -maxColumns/8 - 0.25;
		// for example, 8 columns give 0.75 and -1.25. Both share a y below the rows, and maxRows /
		// 2 is integer division.
		y = (maxRows / 2) * -1 - 0.75f;

		Texture2D texMenu = Resources.Load<Texture2D> (menuIcon);
		// Icon textures are cut to a 50x50-pixel sprite pivoted at the bottom-left. The collider
		// lets raycasts hit the icon, and input code then identifies it by its name.
		Sprite spriteMenu = Sprite.Create (texMenu, new Rect (0.0f, 0.0f, 50.0f, 50.0f), new Vector2 (0.0f, 0.0f));
		GameObject goMenu = new GameObject ();
		goMenu.name = menuIcon;
		goMenu.AddComponent<SpriteRenderer> ();
		SpriteRenderer srMenu = goMenu.GetComponent<SpriteRenderer> ();
		srMenu.sprite = spriteMenu;
		Vector3 posM = new Vector3 (x, y, 0.0f);
		goMenu.transform.position = posM;
		goMenu.AddComponent<BoxCollider2D> ();

		x = maxColumns;
		x /= 8.0f;
		x *= -1;
		x -= 0.25f;
		y = (maxRows / 2) * -1 - 0.75f;

		Texture2D texPeek = Resources.Load<Texture2D> (peekIcon);
		Sprite spritePeek = Sprite.Create (texPeek, new Rect (0.0f, 0.0f, 50.0f, 50.0f), new Vector2 (0.0f, 0.0f));
		GameObject goPeek = new GameObject ();
		goPeek.name = peekIcon;
		goPeek.AddComponent<SpriteRenderer> ();
		SpriteRenderer srPeek = goPeek.GetComponent<SpriteRenderer> ();
		srPeek.sprite = spritePeek;
		Vector3 posP = new Vector3 (x, y, 0.0f);
		goPeek.transform.position = posP;
		goPeek.AddComponent<BoxCollider2D> ();

		Texture2D texBGAnim = Resources.Load<Texture2D>(backgroundAnimTile);
		// Both background sprites are kept so animations can switch a background tile to the
		// animated version and back.
		backgroundAnimSprite = Sprite.Create (texBGAnim, new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
		Texture2D texBG = Resources.Load<Texture2D>(backgroundTile);
		backgroundSprite = Sprite.Create (texBG, new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));

		//Create new game
		if (!GameData.levelDrawn) {

			//Initialize GameData with background tiles
			for (int i = 0; i < maxColumns; i++) {
				for (int j = 0; j < maxRows; j++) {
					// A fresh level starts from an all-background board with no cells reserved for
					// partial restarts.
					GameData.solution [i, j] = backgroundTile;
					GameData.partialFlags [i, j] = false;
				}
			}

			//Draw random colored rectangles on the board
			int attempts = 0, rects = 0;
			int rectCount;

			bool tryAgain, solutionAttemptsMaxed = false;
			int solutionAttempts = 0;
			int extraMultiColorAttempts = 0;
			multiColor = false;
			bool multiColorReq = false;
			intersect = false;
			bool intersectReq = false;
			bool shortSide = true;
			rectColors = new bool[3];
			for (int i = 0; i < 3; i++) {
				rectColors [i] = false;
			}
			int colorNum = 1;
			// Rectangle count by level, with integer division before rounding. Level 1 gets 2
			// fixed rectangles, level 20 gets 20/12 + 3 = 4, levels 37 to 100 get 6, and level 250
			// gets 2 + 6 = 8. Above level 1000 the intersection rule and extra restarts are
			// dropped, so level 1500 gets 21.
			if (GameData.level == 1) {
				rectCount = 2;
			} else if (GameData.level <= 36) {
				rectCount = Mathf.RoundToInt (GameData.level / 12) + 3;
				intersectReq = true;
				extraMultiColorAttempts = 3;
			} else if (GameData.level <= 100) {
				rectCount = 6;
				intersectReq = true;
				extraMultiColorAttempts = 3;
			} else if (GameData.level <= 1000) {
				rectCount = Mathf.FloorToInt (GameData.level / 100) + 6;
				intersectReq = true;
				extraMultiColorAttempts = 3;
			} else {
				rectCount = Mathf.FloorToInt (GameData.level / 100) + 6;
			}
			// Only a successful DrawRandomRect call advances the count and cycles colorNum 1, 2,
			// 3, 1. The attempt budget is 10000 per rectangle already drawn: with 3 drawn, the run
			// gives up after 30000 attempts. While extraMultiColorAttempts allows, a spent budget
			// wipes the board and restarts from zero; otherwise the loop ends with whatever was
			// drawn.
			do {
				if (DrawRandomRect (shortSide, multiColorReq, intersectReq, rectCount, rects, colorNum)) {
					rects++;
					colorNum++;
					if (colorNum > 3) {
						colorNum = 1;
					}
				}
				attempts++;
				int threshold = rects * 10000;
				solutionAttemptsMaxed = attempts > threshold;
				if (solutionAttemptsMaxed && solutionAttempts < extraMultiColorAttempts) {
					for (int i = 0; i < maxColumns; i++) {
						for (int j = 0; j < maxRows; j++) {
							GameData.solution [i, j] = backgroundTile;
							GameData.partialFlags [i, j] = false;
						}
					}
					rects = 0;
					attempts = 0;
					solutionAttempts++;
				}
				tryAgain = rects != rectCount && attempts <= threshold;
			} while (tryAgain);

			//Set peek solution
			for (int i = 0; i < maxColumns; i++) {
				for (int j = 0; j < maxRows; j++) {
					// Both copies are taken before Scramble. peekSolution stays solved, while
					// partialSolution is scrambled later with the reserved rectangles left in
					// place.
					GameData.peekSolution [i, j] = GameData.solution [i, j];
					GameData.partialSolution [i, j] = GameData.solution [i, j];
				}
			}

		}
		
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) { //Initialize PeekTiles array
				// Peek sprites get no collider and start inactive, so they neither show nor catch
				// raycasts until ShowPeek.
				PeekTiles [i, j] = new Tile ();
				PeekTiles [i, j].GameObject = AddSprite (GameData.peekSolution [i, j], i, j);
				PeekTiles [i, j].CurrentI = i;
				PeekTiles [i, j].CurrentJ = j;
				PeekTiles [i, j].GameObject.SetActive (false);
			}
		}

		//Scramble the level
		if (!GameData.levelDrawn) {
			// Only new levels are scrambled; a reload keeps the saved, already scrambled board.
			Scramble ();
		}

		//If user used a peek and chose to restart, reset level to its partially scrambled state
		if (GameData.restartPartial) {
			// A partial restart swaps in partialSolution, where the reserved rectangles are
			// already solved. The flag is cleared so later reloads keep the board as played.
			for (int i = 0; i < maxColumns; i++) {
				for (int j = 0; j < maxRows; j++) {
					GameData.solution [i, j] = GameData.partialSolution [i, j];
				}
			}
			GameData.restartPartial = false;
		}

		//This is the start of any new level, use what's in GameData
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) {
				// Tiles are rebuilt from GameData.solution on every scene load.
				Tiles [i, j] = new Tile ();
				Tiles [i, j].GameObject = AddSprite (GameData.solution [i, j], i, j);
				Tiles [i, j].CurrentI = i;
				Tiles [i, j].CurrentJ = j;
				if (Tiles [i, j].GameObject.GetComponent<BoxCollider2D> () == null) { //Make sure boxcollider added
					Tiles [i, j].GameObject.AddComponent<BoxCollider2D> ();
				}
			}
		}
		// Marking the level as drawn and saving it makes later reloads restore this board instead
		// of generating a new one.
		GameData.levelDrawn = true;
		DataIO.singleton.SaveAllData ();
	}

	//Gets Row/Column from X/Y
	private int getI(float x) {
		// Inverse of getX, rounding a sprite's x back to a column. With 9 columns, x = -4.5 gives
		// round(-4.5 + 4 + 0.5) = 0.
		return Mathf.RoundToInt(x + maxColumns / 2 + columnOffset);
	}
	private int getJ(float y) {
		// Inverse of getY; with 12 rows, y = 6 gives row 0.
		return Mathf.RoundToInt(maxRows / 2 - y);
	}

	//Gets X/Y from Row/Column
	private float getX(int i) {
		// Column to x, centred on 0, using integer division in maxColumns / 2; for example, 10
		// columns map 0..9 to -5..4.
		return i - maxColumns / 2 - columnOffset;
	}
	private float getY(int j) {
		// Row to y with row 0 at the top; 12 rows map 0..11 to 6..-5.
		return (j - maxRows / 2) * -1;
	}

	//Adds a tile to the game
	private GameObject AddSprite(string texName, int i, int j) {
		// Loads the texture by resource name and cuts a 100x100-pixel sprite pivoted at the
		// bottom-left, placed at the cell. The name is texName-i-j. Input code splits on '-' and
		// uses the first part as the texture name, and that name is not changed when the tile
		// later moves.
		float x = getX (i);
		float y = getY (j);
		Texture2D tex = Resources.Load<Texture2D>(texName);
		Sprite sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
		GameObject go = new GameObject ();
		go.name = texName + "-" + i + "-" + j;
		go.AddComponent <SpriteRenderer>();
		SpriteRenderer sr = go.GetComponent<SpriteRenderer> ();
		sr.sprite = sprite;
		Vector3 pos = new Vector3 (x, y, 0.0f);
		go.transform.position = pos;
		return go;
	}

	//For drawing the level
	private char GetRandomColor() {
		// Random.Range with int bounds excludes the upper bound, so 0, 1 and 2 pick color1, color2
		// and color3 evenly; backgroundColor is never returned.
		int randColor = Random.Range (0, 3);
		char color = backgroundColor;
		if (randColor == 0) {
			color = color1;
		} else if (randColor == 1) {
			color = color2;
		} else {
			color = color3;
		}
		return color;
	}

	//Draw random colored rectangles on the board
	private bool DrawRandomRect(bool shortSide, bool multiColorReq, bool intersectReq, int rectCount, int rects, int colorNum) {
		// Makes one try at adding a rectangle outline to GameData.solution, returning false
		// without drawing when a random corner or side fails its check. Characters 0, 2, 4 and 6
		// of a cell string are its up, right, down and left edges, and backgroundColor there means
		// no line. (x1, y1) is the top-left corner and (x2, y2) the bottom-right. A success
		// records its color and may reserve its cells for partial restarts.
		int x1 = 0, y1 = 0, x2 = 0, y2 = 0, x3 = 0, y3 = 0;
		// The random color is replaced just below by the colorNum cycle.
		char color = GetRandomColor();
		int attempts = 0;
		bool attemptCheck = false;

		if (colorNum == 1) {
			color = color1;
		} else if (colorNum == 2) {
			color = color2;
		} else {
			color = color3;
		}

		// When several colors are required and the last rectangle is due, this picks the first
		// color not yet used.
		if (!multiColor && multiColorReq && rects == rectCount - 1) {
			if (!rectColors [0]) {
				color = color1;
			} else if (!rectColors [1]) {
				color = color2;
			} else {
				color = color3;
			}
		}

		// Level 1 always uses two fixed, overlapping rectangles, colored color2 and then color3.
		if (GameData.level == 1 && rects == 0) {
			x1 = 4;
			x2 = 6;
			y1 = 7;
			y2 = 9;
			color = color2;
		} else if (GameData.level == 1 && rects == 1) {
			x1 = 3;
			x2 = 5;
			y1 = 6;
			y2 = 8;
			color = color3;
		} else {
			attempts = 0;
			attemptCheck = false;
			// Top-left corner, needing free right and down edges. x1 and y1 stop one short of the
			// last column and row so the rectangle can extend. Six failed picks give up on this
			// rectangle.
			while (!attemptCheck) {
				x1 = Random.Range (0, maxColumns - 1);
				y1 = Random.Range (0, maxRows - 1);
				var charArr = GameData.solution [x1, y1].ToCharArray();
				attemptCheck = charArr [2] == backgroundColor && charArr [4] == backgroundColor;
				attempts++;
				if (!attemptCheck && attempts > 5) {
					return false;
				}
				if (attemptCheck) {
					x2 = x1;
					y2 = y1;
				}
			}

			//Get side 2
			attempts = 0;
			attemptCheck = false;
			y3 = y2;
			while (!attemptCheck) {
				// Top-right corner, in the same row and strictly right of x1, needing free down
				// and left edges.
				x3 = Random.Range (x2 + 1, maxColumns);
				var charArr = GameData.solution [x3, y3].ToCharArray();
				attemptCheck = charArr [4] == backgroundColor && charArr [6] == backgroundColor;
				attempts++;
				if (!attemptCheck && attempts > 5) {
					return false;
				}
				if (attemptCheck) {
					x2 = x3;
				}
			}

			//Get side 3
			attempts = 0;
			attemptCheck = false;
			x3 = x2;
			while (!attemptCheck) {
				// Bottom-right corner, in the same column and strictly below, needing free up and
				// left edges.
				y3 = Random.Range (y2 + 1, maxRows);
				var charArr = GameData.solution [x3, y3].ToCharArray();
				attemptCheck = charArr [0] == backgroundColor && charArr [6] == backgroundColor;
				attempts++;
				if (!attemptCheck && attempts > 5) {
					return false;
				}
				if (attemptCheck) {
					y2 = y3;
				}
			}

			//Main check
			attemptCheck = true;
			x3 = x1;
			while (x3 <= x2) {
				y3 = y1;
				while (y3 <= y2) {
					var charArr = GameData.solution [x3, y3].ToCharArray();
					if ((x3 == x1 || x3 == x2) && ((y3 > y1) && (y3 < y2))) { //Check vertical lines
						attemptCheck = (charArr [0] == backgroundColor && charArr [4] == backgroundColor);
					} else if ((y3 == y1 || y3 == y2) && ((x3 > x1) && (x3 < x2))) { //Check horizontal lines
						attemptCheck = (charArr [2] == backgroundColor && charArr [6] == backgroundColor);
					}
					if (!attemptCheck) {
						return false;
					}
					y3++;
				}
				x3++;
			}
		}

		//Make sure multiple colors are used
		if (!multiColor && multiColorReq) {
			if (rectColors[1] || rectColors[2]) {
				multiColor = true;
			} else if (rectColors[0] || rectColors[2]) {
				multiColor = true;
			} else if (rectColors[0] || rectColors[1]) {
				multiColor = true;
			}
			if (!multiColor && rects == rectCount - 1) {
				return false;
			}
		}

		//Make sure rectangles intersect
		if (!intersect && intersectReq) {
			x3 = x1;
			while (x3 <= x2) {
				y3 = y1;
				while (y3 <= y2) {
					var charArr = GameData.solution [x3, y3].ToCharArray();
					if ((x3 == x1 || x3 == x2) && ((y3 > y1) && (y3 < y2))) { //Check vertical lines
						attemptCheck = (charArr [2] == backgroundColor && charArr [6] == backgroundColor);
					} else if ((y3 == y1 || y3 == y2) && ((x3 > x1) && (x3 < x2))) { //Check horizontal lines
						attemptCheck = (charArr [0] == backgroundColor && charArr [4] == backgroundColor);
					}
					if (!attemptCheck) {
						intersect = true;
						break;
					}
					y3++;
				}
				if (intersect) {
					break;
				}
				x3++;
			}
			if (!intersect && rects == rectCount - 1) {
				return false;
			}
		}

		//Determine which rectangles should be left to reveal peeks
		bool isPartial = (rects + 1 <= Mathf.RoundToInt(rectCount/3.0f) || (rects == 0 && rectCount == 2));

		//Main rectangle drawing
		x3 = x1;
		while (x3 <= x2) {
			y3 = y1;
			while (y3 <= y2) {
				var charArr = GameData.solution [x3, y3].ToCharArray();
				if (x3 == x1) {
					if (y3 == y1) {
						charArr [2] = color;
					} else {
						charArr [0] = color;
					}
					if (y3 == y2) {
						charArr [2] = color;
					} else {
						charArr [4] = color;
					}
				} else if (x3 == x2) {
					if (y3 == y1) {
						charArr [6] = color;
					} else {
						charArr [0] = color;
					}
					if (y3 == y2) {
						charArr [6] = color;
					} else {
						charArr [4] = color;
					}
				} else if (y3 == y1 || y3 == y2) {
					charArr [2] = color;
					charArr [6] = color;
				}
				GameData.solution [x3, y3] = new string(charArr);
				if (isPartial) {
					GameData.partialFlags [x3, y3] = true;
				}
				y3++;
			}
			x3++;
		}
		// Records the color used, for the multiple-color rule.
		if (color == color1) {
			rectColors[0] = true;
		} else if (color == color2) {
			rectColors[1] = true;
		} else if (color == color3) {
			rectColors[2] = true;
		}
		return true;
	}

	//For scrambling the level
	private bool ValidSolutionAdjacents(int i, int j) {
		// True when every edge of the tile at (i, j) matches the facing edge of its neighbour
		// inside the board. Edges on the board's border are not compared, empty neighbour strings
		// are skipped, and a blankTile cell passes at once. CheckForSolved needs this to hold for
		// every cell.
		string left, right, up, down;
		string thisTile = GameData.solution[i, j];
		if (thisTile == blankTile) {
			return true;
		}
		char[] cThis = thisTile.ToCharArray(), cLeft, cRight, cUp, cDown;
		int upEdge = 0, rightEdge = 2, downEdge = 4, leftEdge = 6;

		//Check left
		if (i > 0) {
			left = GameData.solution [i - 1, j];
			if (left.Length > 0) {
				cLeft = left.ToCharArray ();
				if (cLeft [rightEdge] != cThis [leftEdge]) {
					return false;
				}
			}
		}

		//Check right
		if (i < maxColumns - 1) {
			right = GameData.solution [i + 1, j];
			if (right.Length > 0) {
				cRight = right.ToCharArray ();
				if (cRight [leftEdge] != cThis [rightEdge]) {
					return false;
				}
			}
		}

		//Check up
		if (j > 0) {
			up = GameData.solution [i, j - 1];
			if (up.Length > 0) {
				cUp = up.ToCharArray ();
				if (cUp [downEdge] != cThis [upEdge]) {
					return false;
				}
			}
		}

		//Check down
		if (j < maxRows - 1) {
			down = GameData.solution [i, j + 1];
			if (down.Length > 0) {
				cDown = down.ToCharArray ();
				if (cDown [upEdge] != cThis [downEdge]) {
					return false;
				}
			}
		}

		return true;
	}

	//Swap tiles
	private void SwapSolution(int i, int j, int newI, int newJ) {
		// Changes only GameData.solution, not Tiles or positions, which lets Scramble use it
		// before any sprite exists.
		string temp = GameData.solution[i, j];
		GameData.solution [i, j] = GameData.solution [newI, newJ];
		GameData.solution [newI, newJ] = temp;
	}
	private void SwapPartial(int i, int j, int newI, int newJ) {
		// The same swap applied to partialSolution.
		string temp = GameData.partialSolution[i, j];
		GameData.partialSolution [i, j] = GameData.partialSolution [newI, newJ];
		GameData.partialSolution [newI, newJ] = temp;
	}
	private void SwapTile(int i, int j, int newI, int newJ) {
		// Swaps the Tile entries and the solution strings, then snaps both objects to their new
		// cells' exact positions and updates CurrentI/J. This snapping is what finally places
		// tiles after the Lerp animations.
		Tile temp = Tiles[i, j];
		Tiles [i, j] = Tiles [newI, newJ];
		Tiles [newI, newJ] = temp;
		SwapSolution (i, j, newI, newJ);
		float x = getX (i);
		float y = getY (j);
		Tiles [i, j].GameObject.transform.position = new Vector3 (x, y, 0.0f);
		float x2 = getX (newI);
		float y2 = getY (newJ);
		Tiles [newI, newJ].GameObject.transform.position = new Vector3 (x2, y2, 0.0f);
		Tiles [i, j].CurrentI = i;
		Tiles [i, j].CurrentJ = j;
		Tiles [newI, newJ].CurrentI = newI;
		Tiles [newI, newJ].CurrentJ = newJ;
	}

	//Scramble the level
	private void Scramble() {
		// Swaps every cell with a random cell in solution. partialSolution gets its own swap only
		// for unreserved cells, with a target rerolled until it is also unreserved, so reserved
		// rectangle cells never move there. The reroll ends because the cell (i, j) itself is an
		// unreserved target.
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) {
				int newI = Random.Range (0, maxColumns);
				int newJ = Random.Range (0, maxRows);
				SwapSolution (i, j, newI, newJ);
				if (!GameData.partialFlags [i, j]) {
					while (GameData.partialFlags [newI, newJ]) {
						newI = Random.Range (0, maxColumns);
						newJ = Random.Range (0, maxRows);
					}
					SwapPartial (i, j, newI, newJ);
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {

		// Each case polls for the end of the current state, while OnGUI, which Unity calls after
		// Update in the same frame, does the showing. Dialog states wait until their canvas is
		// disabled, then read the GameData flags set while it was open.
		switch (gameState) {
		case GameState.Options:
			if (!MenuOptions.GetComponent<Canvas> ().enabled) {
				// Flags are checked in order and cleared when taken. Closing with none set returns
				// to play or, when opened from the completion screen, to End with endFromPlaying
				// false, so the award is not repeated.
				if (GameData.levelSelectPressed) {
					GameData.levelSelectPressed = false;
					gameState = GameState.LevelSelect;
				} else if (GameData.helpPressed) {
					GameData.helpPressed = false;
					gameState = GameState.Help;
				} else if (GameData.aboutPressed) {
					GameData.aboutPressed = false;
					gameState = GameState.About;
				} else if (menuFromPlaying) {
					gameState = GameState.Playing;
				} else {
					endFromPlaying = false;
					gameState = GameState.End;
				}
			}
			break;
		case GameState.LevelSelect:
			// Closing level select always moves on to the confirm step. OnGUI skips showing the
			// confirm canvas when levelSelectExit is set, and the confirm case then clears the
			// flags.
			if (!LevelSelect.GetComponent<Canvas> ().enabled) {
				gameState = GameState.LevelSelectConfirm;
			}
			break;
		case GameState.LevelSelectConfirm:
			if (!LevelSelectConfirm.GetComponent<Canvas> ().enabled) {
				// A confirmed choice sets the new level with levelDrawn and peekUsed false, then
				// reloads the scene so Start generates the level.
				if (GameData.levelSelectConfirm && !GameData.levelSelectExit) {
					GameData.levelSelectConfirm = false;
					GameData.levelDrawn = false;
					GameData.peekUsed = false;
					GameData.level = GameData.levelSelected;
					SceneManager.LoadScene(Constants.sceneName);
				} else {
					GameData.levelSelectExit = false;
					GameData.levelSelectConfirm = false;
					if (menuFromPlaying) {
						gameState = GameState.Playing;
					} else {
						endFromPlaying = false;
						gameState = GameState.End;
					}
				}
			}
			break;
		case GameState.Help:
			if (!HelpText.GetComponent<Canvas> ().enabled) {
				gameState = GameState.Options;
			}
			break;
		case GameState.About:
			if (!AboutText.GetComponent<Canvas> ().enabled) {
				gameState = GameState.Options;
			}
			break;
		case GameState.Peeking:
			// OnGUI arms peekTimer at 1 s before the first Update in this state, so the peek shows
			// for about one second and then play resumes.
			if (peekTimer > 0.0f) {
				if (!peekVisible) {
					ShowPeek ();
				}
			} else {
				if (peekVisible) {
					HidePeek ();
				}
				gameState = GameState.Playing;
			}
			peekTimer -= Time.deltaTime;
			break;
		case GameState.PeekDialogue:
			if (!PeekDialogue.GetComponent<Canvas> ().enabled) {
				// A partial restart spends a peek and reloads with levelDrawn true, so Start keeps
				// the level and applies restartPartial. A full restart reloads with levelDrawn
				// false, so a new board is generated for the same level. Both show an ad first,
				// and Advertising reloads once GameData.adVisible turns false.
				if (GameData.peekCancelPressed) {
					GameData.peekCancelPressed = false;
					gameState = GameState.Playing;
				} else if (GameData.peekYesPressed) {
					GameData.peekYesPressed = false;
					gameState = GameState.PeekCountdown;
				} else if (GameData.restartPartialPressed) {
					GameData.restartPartialPressed = false;
					GameData.restartPartial = true;
					GameData.peekCount--;
					GameData.peekUsed = true;
					GameData.levelDrawn = true;
					DataIO.singleton.SaveAllData ();
					gameState = GameState.Advertising;
					GameData.adVisible = true;
					AdMob.singleton.ShowAd ();
				} else if (GameData.restartFullPressed) {
					GameData.restartFullPressed = false;
					GameData.levelDrawn = false;
					DataIO.singleton.SaveAllData ();
					gameState = GameState.Advertising;
					GameData.adVisible = true;
					AdMob.singleton.ShowAd ();
				} else {
					gameState = GameState.Playing;
				}
			}
			break;
		case GameState.PeekCountdown:
			// OnGUI starts the timer at 3.4 s. Rounding shows 3, 2 and 1, and the peek starts when
			// the rounded value reaches 0, about 2.9 s later.
			var secWait = Mathf.RoundToInt(peekCountdownTimer);
			if (secWait > 0) {
				PeekCountdownText.GetComponent<Text> ().text = "Solution Peek in " + secWait;
			} else {
				PeekCountdown.GetComponent<Canvas> ().enabled = false;
				gameState = GameState.Peeking;
			}
			peekCountdownTimer -= Time.deltaTime;
			break;
		case GameState.PeekFail:
			if (!PeekFail.GetComponent<Canvas> ().enabled) {
				// This full restart sets no ad flag, so Advertising reloads as soon as
				// GameData.adVisible reads false.
				if (GameData.restartFullPressed) {
					GameData.restartFullPressed = false;
					GameData.levelDrawn = false;
					DataIO.singleton.SaveAllData ();
					gameState = GameState.Advertising;
				} else {
					gameState = GameState.Playing;
				}
			}
			break;
		case GameState.Start:
			// The first Update only moves on to Playing.
			gameState = GameState.Playing;
			break;
		case GameState.Playing:
			CheckTileInput ();
			break;
		case GameState.Animating:
			AnimateMovement (TileSel, TileSwap, Time.deltaTime);
			CheckIfAnimationEnded ();
			break;
		case GameState.MassAnimating:
			MassMove (Time.deltaTime);
			CheckIfMassAnimationEnded ();
			break;
		case GameState.End:
			// Tapping the menu icon hides the completion canvas and opens options. Tapping any
			// other collider except the peek icon shows an ad and then reloads into the next
			// level, which OnGUI has already set up.
			if (Input.GetMouseButtonUp (0) == true) {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit2D ray_hit = Physics2D.Raycast (ray.origin, ray.direction);
				if (ray_hit.collider != null) {
					string goName = ray_hit.collider.gameObject.name;
					string[] parts = goName.Split ('-');
					string thisTile = parts [0];
					if (thisTile == "menu_icon") {
						menuFromPlaying = false;
						LevelComplete.GetComponent<Canvas> ().enabled = false;
						LevelCompleteNoPeek.GetComponent<Canvas> ().enabled = false;
						gameState = GameState.Options;
					} else if (thisTile != "peek_icon") {
						gameState = GameState.Advertising;
						GameData.adVisible = true;
						AdMob.singleton.ShowAd ();
					}
				}
			}
			break;
		case GameState.Advertising:
			// Waits for GameData.adVisible to be cleared, then reloads the scene; Start then
			// builds whatever GameData describes.
			if (!GameData.adVisible) {
				LevelComplete.GetComponent<Canvas> ().enabled = false;
				SceneManager.LoadScene(Constants.sceneName);
			}
			break;
		}
	}

	//Display options menu items
	void OnGUI() {
		// Shows the current state's canvas once, guarded by its enabled flag, and fills texts and
		// timers at that moment. OnGUI can run several times in a frame, so each step here has to
		// be safe to repeat.
		switch (gameState) {
		case GameState.Options:
			if (!MenuOptions.GetComponent<Canvas> ().enabled) {
				MenuOptions.GetComponent<Canvas> ().enabled = true;
			}
			break;
		case GameState.LevelSelect:
			if (!LevelSelect.GetComponent<Canvas> ().enabled) {
				LevelSelect.GetComponent<Canvas> ().enabled = true;
			}
			break;
		case GameState.LevelSelectConfirm:
			if (!LevelSelectConfirm.GetComponent<Canvas> ().enabled && !GameData.levelSelectExit) {
				LevelSelectConfirm.GetComponent<Canvas> ().enabled = true;
				LevelSelectConfirmQuestion.GetComponent<Text> ().text = "Play Level " + GameData.levelSelected + "?";
			}
			break;
		case GameState.Help:
			if (!HelpText.GetComponent<Canvas> ().enabled) {
				HelpText.GetComponent<Canvas> ().enabled = true;
			}
			break;
		case GameState.About:
			if (!AboutText.GetComponent<Canvas> ().enabled) {
				AboutText.GetComponent<Canvas> ().enabled = true;
			}
			break;
		case GameState.Peeking:
			if (!peekVisible) {
				// Re-armed on every call until ShowPeek sets peekVisible, so the second is counted
				// from when the peek appears.
				peekTimer = 1.0f;
			}
			break;
		case GameState.PeekDialogue:
			// Not reopened while a cancel flag is pending, so the dialog does not reappear before
			// Update handles the cancel.
			if (!PeekDialogue.GetComponent<Canvas> ().enabled && !GameData.peekCancelPressed) {
				PeekDialogue.GetComponent<Canvas> ().enabled = true;
				PeekDialogueCount.GetComponent<Text> ().text = GameData.peekCount + " Peeks Remaining";
			}
			break;
		case GameState.PeekCountdown:
			if (!PeekCountdown.GetComponent<Canvas> ().enabled) {
				PeekCountdown.GetComponent<Canvas> ().enabled = true;
				PeekCountdownText.GetComponent<Text> ().text = "Solution Peek in 3";
				peekCountdownTimer = 3.4f;
			}
			break;
		case GameState.PeekFail:
			if (!PeekFail.GetComponent<Canvas> ().enabled) {
				PeekFail.GetComponent<Canvas> ().enabled = true;
			}
			break;
		case GameState.Start:
			break;
		case GameState.Playing:
			break;
		case GameState.End:
			if (endFromPlaying) {
				// Runs once per solved level. A solve without a peek earns one, highestLevel is
				// raised, and the level advances by difficulty: 0 adds 1, 1 adds 5, 2 adds 10 and
				// 3 adds 20, so level 12 at difficulty 1 becomes 17. For difficulties 0 to 3 the
				// advance makes later calls fail the lastLevel check. levelDrawn false makes the
				// next load generate a fresh board.
				if (lastLevel == GameData.level) {
					if (!GameData.peekUsed) {
						GameData.peekCount++;
					}
					if (GameData.peekUsed) {
						completeNoPeek = false;
						LevelComplete.GetComponent<Canvas> ().enabled = true;
						LevelCompleteText.GetComponent<Text> ().color = gameFontColor;
						LevelCompleteText.GetComponent<Text> ().text = "Level " + GameData.level + " Complete!\n" + GameData.peekCount + " Peeks Remaining";
					} else {
						completeNoPeek = true;
						LevelCompleteNoPeek.GetComponent<Canvas> ().enabled = true;
						LevelCompleteTextNoPeek.GetComponent<Text> ().color = gameFontColor;
						LevelCompleteTextNoPeek.GetComponent<Text> ().text = "Level " + GameData.level + " Complete,\nNo Peeks Used!\n\n1 Peek Earned,\n" + GameData.peekCount + " Peeks Remaining";
					}
					if (GameData.level > GameData.highestLevel) {
						GameData.highestLevel = GameData.level;
					}
					if (GameData.difficulty == 0) {
						GameData.level += 1;
					} else if (GameData.difficulty == 1) {
						GameData.level += 5;
					} else if (GameData.difficulty == 2) {
						GameData.level += 10;
					} else if (GameData.difficulty == 3) {
						GameData.level += 20;
					}
					GameData.levelDrawn = false;
					GameData.peekUsed = false;
					DataIO.singleton.SaveAllData ();
				}
			} else {
				// Returning from the menu reshows whichever completion canvas was shown, with its
				// text unchanged.
				if (completeNoPeek) {
					if (!LevelCompleteNoPeek.GetComponent<Canvas> ().enabled) {
						LevelCompleteNoPeek.GetComponent<Canvas> ().enabled = true;
					}
				} else {
					if (!LevelComplete.GetComponent<Canvas> ().enabled) {
						LevelComplete.GetComponent<Canvas> ().enabled = true;
					}
				}
			}
			break;
		case GameState.Advertising:
			break;
		}
	}

	//Handles tile input and animates
	void CheckTileInput() {
		// While the button is held, a press on a non-background tile starts a 0.5 s long-press
		// wait on that cell and, if the press stays there, tries SelectSection once the wait runs
		// out. Moving to a different cell cancels the wait, which restarts on the next frame at
		// the new cell. The timer only counts down while over a non-background tile.
		if (Input.GetMouseButton (0) == true) {
			longPressTotal += Time.deltaTime;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D ray_hit = Physics2D.Raycast (ray.origin, ray.direction);
			if (ray_hit.collider != null && !tileSelected) {
				string goName = ray_hit.collider.gameObject.name;
				string[] parts = goName.Split ('-');
				string thisTile = parts [0];
				if (thisTile != "menu_icon" && thisTile != "peek_icon") {
					int i = getI (ray_hit.collider.gameObject.transform.position.x);
					int j = getJ (ray_hit.collider.gameObject.transform.position.y);
					if (GameData.solution [i, j] != backgroundTile) {
						if (!longPressWait) {
							longPressWait = true;
							longPressTime = 0.5f;
							longSelI = i;
							longSelJ = j;
						} else if (longPressTime <= 0 && !longPressDone) {
							if (longSelI != i || longSelJ != j) {
								longPressWait = false;
							} else {
								SelectSection (longSelI, longSelJ);
								// SelectSection clears longPressWait when the section is a single
								// tile, so only a real section marks the long press as done.
								if (longPressWait) {
									longPressDone = true;
									if (GameData.soundFXOn) {
										TileSelectSound.GetComponent<AudioSource> ().Play ();
									}
								}
							}
						}
						longPressTime -= Time.deltaTime;
					}
				}
			}
		}
		if (Input.GetMouseButtonUp (0) == true) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D ray_hit = Physics2D.Raycast (ray.origin, ray.direction);
			if (ray_hit.collider != null) {
				string goName = ray_hit.collider.gameObject.name;
				string[] parts = goName.Split ('-');
				string thisTile = parts [0];
				// Icons are recognised by the part of the hit object's name before the first '-'.
				if (thisTile == "menu_icon") {
					menuFromPlaying = true;
					gameState = GameState.Options;
				} else if (thisTile == "peek_icon") {
					if (GameData.peekCount > 0) {
						gameState = GameState.PeekDialogue;
					} else {
						gameState = GameState.PeekFail;
					}
				} else if (tileSelected) {
					if (GameData.soundFXOn) {
						TileMoveSound.GetComponent<AudioSource> ().Play ();
 					}

					int i = getI (ray_hit.collider.gameObject.transform.position.x);
					int j = getJ (ray_hit.collider.gameObject.transform.position.y);

					//Handle long press offsetting
					int longDiffI = 0, longDiffJ = 0;
					// For a section, the target is clamped so its bounding box stays on the board.
					// Example: a section in columns 2 to 4, anchored at 3, with a tap on column 0.
					// A shift of 3 would put column 2 at -1, so i becomes 1 and longOffsetI = 3 -
					// 1 = 2, moving the section to columns 0 to 2.
					if (longPressDone) {
						if (selI > i) {
							longDiffI = selI - i;
							if (longMinI - longDiffI < 0) {
								i += (longMinI - longDiffI) * -1;
							}
						} else {
							longDiffI = i - selI;
							if (longMaxI + longDiffI > maxColumns - 1) {
								i -= (longMaxI + longDiffI) - (maxColumns - 1);
							}
						}
						if (selJ > j) {
							longDiffJ = selJ - j;
							if (longMinJ - longDiffJ < 0) {
								j += (longMinJ - longDiffJ) * -1;
							}
						} else {
							longDiffJ = j - selJ;
							if (longMaxJ + longDiffJ > maxRows - 1) {
								j -= (longMaxJ + longDiffJ) - (maxRows - 1);
							}
						}
						longOffsetI = selI - i;
						longOffsetJ = selJ - j;
					}

					// z -1 keeps the moving tiles apart from the z 0 placeholders added during
					// animation. Tapping the selected tile itself gives a zero-length swap that
					// just clears the highlight.
					float x = Tiles[i, j].GameObject.transform.position.x;
					float y = Tiles[i, j].GameObject.transform.position.y;
					destSel = new Vector3(x, y, -1.0f);
					float x2 = Tiles[selI, selJ].GameObject.transform.position.x;
					float y2 = Tiles[selI, selJ].GameObject.transform.position.y;
					destSwap = new Vector3(x2, y2, -1.0f);
					TileSel = Tiles [selI, selJ];
					TileSwap = Tiles [i, j];
					tileSelected = false;
					longPressWait = false;
					if (longPressDone) {
						longPressDone = false;
						gameState = GameState.MassAnimating;
					} else {
						gameState = GameState.Animating;
					}
				} else {
					// First tap: after a long press, the anchor becomes the selection, with its
					// section already highlighted. Otherwise only a press shorter than 0.5 s
					// selects, showing the texture named with a _sel suffix. A long press that
					// found no section selects nothing.
					if (longPressDone) {
						selI = longSelI;
						selJ = longSelJ;
						tileSelected = true;
					} else if (longPressTotal < 0.5f) {
						selI = getI (ray_hit.collider.gameObject.transform.position.x);
						selJ = getJ (ray_hit.collider.gameObject.transform.position.y);
						if (GameData.soundFXOn) {
							TileSelectSound.GetComponent<AudioSource> ().Play ();
						}
						Sprite spriteSel = Sprite.Create (Resources.Load<Texture2D> (parts [0] + "_sel"), new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
						Tiles [selI, selJ].GameObject.GetComponent<SpriteRenderer> ().sprite = spriteSel;
						tileSelected = true;
					}
				}
			}
			// Reset on every release, so the next press is timed from zero.
			longPressTotal = 0.0f;
		}
	}

	//For mass movement, this checks all tiles in a selected section
	void SelectSection(int anchorI, int anchorJ) {
		// Flood fill from the anchor: a marked cell marks a neighbour when their shared edge
		// carries the same non-background color. Each pass scans the whole board, and passes
		// repeat until the marked count stops growing, capped at one pass per cell. The bounding
		// box in longMin/Max is refreshed after each pass.
		int anchorNeighborsN = 1, anchorNeighborsO = 0;
		int passes = 0;
		// Each minimum starts at the largest index and each maximum at 0, so the first marked cell
		// sets both.
		longMinI = maxColumns - 1;
		longMaxI = 0;
		longMinJ = maxRows - 1;
		longMaxJ = 0;
		for (int i = 0; i < maxColumns; i++) {
			for (int k = 0; k < maxRows; k++) {
				sectionMove [i, k] = false;
			}
		}
		sectionMove [anchorI, anchorJ] = true;
		while (anchorNeighborsN > anchorNeighborsO && passes <= maxColumns * maxRows) {
			passes++;
			anchorNeighborsO = anchorNeighborsN;
			for (int i = 0; i < maxColumns; i++) {
				for (int k = 0; k < maxRows; k++) {
					string thisTile = GameData.solution [i, k];
					var charArr = thisTile.ToCharArray ();
					if (sectionMove [i, k]) {
						string left, right, up, down;
						char[] cLeft, cRight, cUp, cDown;
						int upEdge = 0, rightEdge = 2, downEdge = 4, leftEdge = 6;
						if (i > 0) {
							left = GameData.solution [i - 1, k];
							if (left.Length > 0) {
								cLeft = left.ToCharArray ();
								if (charArr [leftEdge] != backgroundColor && cLeft [rightEdge] == charArr [leftEdge]) {
									sectionMove [i - 1, k] = true;
								}
							}
						}
						if (i < maxColumns - 1) {
							right = GameData.solution [i + 1, k];
							if (right.Length > 0) {
								cRight = right.ToCharArray ();
								if (charArr [rightEdge] != backgroundColor && cRight [leftEdge] == charArr [rightEdge]) {
									sectionMove [i + 1, k] = true;
								}
							}
						}
						if (k > 0) {
							up = GameData.solution [i, k - 1];
							if (up.Length > 0) {
								cUp = up.ToCharArray ();
								if (charArr [upEdge] != backgroundColor && cUp [downEdge] == charArr [upEdge]) {
									sectionMove [i, k - 1] = true;
								}
							}
						}
						if (k < maxRows - 1) {
							down = GameData.solution [i, k + 1];
							if (down.Length > 0) {
								cDown = down.ToCharArray ();
								if (charArr [downEdge] != backgroundColor && cDown [upEdge] == charArr [downEdge]) {
									sectionMove [i, k + 1] = true;
								}
							}
						}
					}
				}
			}
			anchorNeighborsN = 0;
			for (int i = 0; i < maxColumns; i++) {
				for (int k = 0; k < maxRows; k++) {
					if (sectionMove [i, k]) {
						anchorNeighborsN++;
						if (i < longMinI) {
							longMinI = i;
						}
						if (i > longMaxI) {
							longMaxI = i;
						}
						if (k < longMinJ) {
							longMinJ = k;
						}
						if (k > longMaxJ) {
							longMaxJ = k;
						}
					}
				}
			}
		}
		// A section needs at least two cells. Those get highlight sprites, while a lone tile
		// cancels the long press.
		if (anchorNeighborsN > 1) {
			for (int i = 0; i < maxColumns; i++) {
				for (int k = 0; k < maxRows; k++) {
					if (sectionMove [i, k]) {
						Sprite spriteSel = Sprite.Create (Resources.Load<Texture2D> (GameData.solution [i, k] + "_sel"), new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
						Tiles [i, k].GameObject.GetComponent<SpriteRenderer> ().sprite = spriteSel;
					}
				}
			}
		} else {
			longPressWait = false;
		}
	}

	//This controls order of tiles as the selected section moves
	void MassMove(float time) {
		// Steps every section cell in an order set by the signs of the offsets, the same order
		// CheckIfMassAnimationEnded uses for the swaps.
		if (longOffsetI > 0 && longOffsetJ > 0) { //Bottom right to top left
			for (int m = 0; m < maxColumns; m++) {
				for (int n = 0; n < maxRows; n++) {
					SingleMassMove (m, n, time);
				}
			}
		} else if (longOffsetI > 0) { //Top right to bottom left
			for (int m = 0; m < maxColumns; m++) {
				for (int n = maxRows - 1; n >= 0; n--) {
					SingleMassMove (m, n, time);
				}
			}
		} else if (longOffsetI <= 0 && longOffsetJ > 0) { //Bottom left to top right
			for (int m = maxColumns - 1; m >= 0; m--) {
				for (int n = 0; n < maxRows; n++) {
					SingleMassMove (m, n, time);
				}
			}
		} else { //Top left to bottom right
			for (int m = maxColumns - 1; m >= 0; m--) {
				for (int n = maxRows - 1; n >= 0; n--) {
					SingleMassMove (m, n, time);
				}
			}
		}
	}

	//Animate a single step of mass movement
	void SingleMassMove(int i, int j, float time) {
		// Pairs a section cell with the cell at minus the offset, which is its destination; the
		// clamping at the second tap keeps that index on the board.
		if (sectionMove [i, j]) {
			AnimateMassMovement (Tiles [i, j], Tiles [i - longOffsetI, j - longOffsetJ], time);
		}
	}

	//Animate a movement
	void AnimateMovement(Tile toMoveSel, Tile toMoveSwap, float time) {
		// Called once per frame. Lerp from the current position with fraction deltaTime * 15
		// closes a fixed share of the remaining gap: about 25% per frame at 60 fps, so a one-unit
		// move is within 0.1 after 9 frames.
		Vector3 posStart = toMoveSel.GameObject.transform.position;
		posStart = new Vector3 (posStart.x, posStart.y, -1.0f);
		Vector3 posStartSwap = toMoveSwap.GameObject.transform.position;
		posStartSwap = new Vector3 (posStartSwap.x, posStartSwap.y, -1.0f);
		string goName = toMoveSel.GameObject.name;
		string[] parts = goName.Split ('-');
		// On the first frame, the selected tile drops its highlight, or a background tile takes
		// the animated background sprite.
		if (!animStarted) {
			animStarted = true;
			if (parts [0] == backgroundTile) {
				toMoveSel.GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundAnimSprite;
			} else {
				Sprite spriteSel = Sprite.Create (Resources.Load<Texture2D> (parts [0]), new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
				Tiles [selI, selJ].GameObject.GetComponent<SpriteRenderer> ().sprite = spriteSel;
			}
		}
		goName = toMoveSwap.GameObject.name;
		parts = goName.Split ('-');
		if (parts[0] == backgroundTile) {
			toMoveSwap.GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundAnimSprite;
		}
		toMoveSel.GameObject.transform.position = Vector3.Lerp (posStart, destSel, time * AnimSpeed);
		toMoveSwap.GameObject.transform.position = Vector3.Lerp (posStartSwap, destSwap, time * AnimSpeed);
		// Blank placeholders fill the two origin cells while the tiles move; each is created once
		// and destroyed at the end. Unity's == reports destroyed objects as null, so the next move
		// creates new ones.
		if (TempGOSel == null) {
			TempGOSel = AddSprite (blankTile, toMoveSel.CurrentI, toMoveSel.CurrentJ);
		}
		if (TempGOSwap == null) {
			TempGOSwap = AddSprite (blankTile, toMoveSwap.CurrentI, toMoveSwap.CurrentJ);
		}
	}

	//Check if tile animation has completed, if so, swap
	void CheckIfAnimationEnded() {
		// The move ends when both tiles are within 0.1 of their targets on x and y; z is ignored.
		float selX = TileSel.GameObject.transform.position.x;
		float selY = TileSel.GameObject.transform.position.y;
		float diffSelX = Mathf.Abs(selX - destSel.x);
		float diffSelY = Mathf.Abs(selY - destSel.y);
		float swapX = TileSwap.GameObject.transform.position.x;
		float swapY = TileSwap.GameObject.transform.position.y;
		float diffSwapX = Mathf.Abs (swapX - destSwap.x);
		float diffSwapY = Mathf.Abs (swapY - destSwap.y);
		if (diffSelX <= 0.1f && diffSelY <= 0.1f && diffSwapX <= 0.1f && diffSwapY <= 0.1f) {
			animStarted = false;
			string goName = TileSel.GameObject.name;
			string[] parts = goName.Split ('-');
			string thisTile = parts [0];
			if (thisTile == backgroundTile) {
				TileSel.GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundSprite;
			}
			goName = TileSwap.GameObject.name;
			parts = goName.Split ('-');
			thisTile = parts [0];
			if (thisTile == backgroundTile) {
				TileSwap.GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundSprite;
			}
			if (TempGOSel != null) {
				Destroy (TempGOSel, 0.0f);
			}
			if (TempGOSwap != null) {
				Destroy (TempGOSwap, 0.0f);
			}
			// SwapTile commits the move to Tiles and solution and snaps the positions. The
			// solution is saved and the state returns to Playing before CheckForSolved, which may
			// switch it to End.
			SwapTile (TileSel.CurrentI, TileSel.CurrentJ, TileSwap.CurrentI, TileSwap.CurrentJ);
			DataIO.singleton.SaveSolution ();
			gameState = GameState.Playing;
			CheckForSolved ();
		}
	}

	//Basically the same as AnimateMovement, but many tiles
	void AnimateMassMovement(Tile toMoveSel, Tile toMoveSwap, float time) {
		// Called once per section cell each frame. animStarted is shared, so only the first call
		// of the move resets the sprites, removing highlights or setting the animated background.
		// Each call moves one section tile toward destSel and adds blank placeholders at both
		// cells of its pair.
		Vector3 posStart = toMoveSel.GameObject.transform.position;
		posStart = new Vector3 (posStart.x, posStart.y, -1.0f);
		Vector3 posStartSwap = toMoveSwap.GameObject.transform.position;
		posStartSwap = new Vector3 (posStartSwap.x, posStartSwap.y, -1.0f);
		string goName = toMoveSel.GameObject.name;
		string[] parts = goName.Split ('-');
		if (!animStarted) {
			animStarted = true;
			for (int i = 0; i < maxColumns; i++) {
				for (int j = 0; j < maxRows; j++) {
					if (sectionMove [i, j]) {
						if (GameData.solution [i, j] == backgroundTile) {
							Tiles [i, j].GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundAnimSprite;
						} else {
							Sprite spriteSel = Sprite.Create (Resources.Load<Texture2D> (GameData.solution [i, j]), new Rect (0.0f, 0.0f, 100.0f, 100.0f), new Vector2 (0.0f, 0.0f));
							Tiles [i, j].GameObject.GetComponent<SpriteRenderer> ().sprite = spriteSel;
						}
					}
				}
			}
		}
		goName = toMoveSwap.GameObject.name;
		parts = goName.Split ('-');
		if (parts[0] == backgroundTile) {
			toMoveSwap.GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundAnimSprite;
		}
		toMoveSel.GameObject.transform.position = Vector3.Lerp (posStart, destSel, time * AnimSpeed);
		if (MovedTiles [toMoveSel.CurrentI, toMoveSel.CurrentJ] == null) {
			MovedTiles [toMoveSel.CurrentI, toMoveSel.CurrentJ] = AddSprite (blankTile, toMoveSel.CurrentI, toMoveSel.CurrentJ);
		}
		if (MovedTiles [toMoveSwap.CurrentI, toMoveSwap.CurrentJ] == null) {
			MovedTiles [toMoveSwap.CurrentI, toMoveSwap.CurrentJ] = AddSprite (blankTile, toMoveSwap.CurrentI, toMoveSwap.CurrentJ);
		}
	}

	//Like CheckIfAnimationEnded, but many tiles
	void CheckIfMassAnimationEnded() {
		// Only TileSel's distance to destSel decides when the move ends. Placeholders are then
		// destroyed and background sprites restored, and MassMoveSwap runs in MassMove's order.
		float selX = TileSel.GameObject.transform.position.x;
		float selY = TileSel.GameObject.transform.position.y;
		float diffSelX = Mathf.Abs(selX - destSel.x);
		float diffSelY = Mathf.Abs(selY - destSel.y);
		if (diffSelX <= 0.1f && diffSelY <= 0.1f) {
			animStarted = false;
			for (int i = 0; i < maxColumns; i++) {
				for (int j = 0; j < maxRows; j++) {
					if (MovedTiles [i, j] != null) {
						Destroy (MovedTiles [i, j], 0.0f);
					}
					if (sectionMove [i, j]) {
						if (GameData.solution [i, j] == backgroundTile) {
							Tiles [i, j].GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundSprite;
						}
						if (GameData.solution [i - longOffsetI, j - longOffsetJ] == backgroundTile) {
							Tiles [i - longOffsetI, j - longOffsetJ].GameObject.GetComponent<SpriteRenderer> ().sprite = backgroundSprite;
						}
					}
				}
			}
			// Cells nearest the direction of travel are swapped first, so each section tile lands
			// on a cell whose own section tile has already moved on.
			if (longOffsetI > 0 && longOffsetJ > 0) { //Bottom right to top left
				for (int m = 0; m < maxColumns; m++) {
					for (int n = 0; n < maxRows; n++) {
						MassMoveSwap (m, n);
					}
				}
			} else if (longOffsetI > 0) { //Top right to bottom left
				for (int m = 0; m < maxColumns; m++) {
					for (int n = maxRows - 1; n >= 0; n--) {
						MassMoveSwap (m, n);
					}
				}
			} else if (longOffsetI <= 0 && longOffsetJ > 0) { //Bottom left to top right
				for (int m = maxColumns - 1; m >= 0; m--) {
					for (int n = 0; n < maxRows; n++) {
						MassMoveSwap (m, n);
					}
				}
			} else { //Top left to bottom right
				for (int m = maxColumns - 1; m >= 0; m--) {
					for (int n = maxRows - 1; n >= 0; n--) {
						MassMoveSwap (m, n);
					}
				}
			}
			// Saved and checked in the same order as a single move.
			DataIO.singleton.SaveSolution ();
			gameState = GameState.Playing;
			CheckForSolved ();
		}
	}

	//Like SingleMassMove, but for swapping completed moves in the array
	void MassMoveSwap (int i, int j) {
		// sectionMove stays indexed by original cell and is not updated during the swaps; the
		// traversal order is what keeps the cascade correct.
		if (sectionMove [i, j]) {
			SwapTile (i, j, i - longOffsetI, j - longOffsetJ);
		}
	}

	//Check if all tiles are in place, if so, game is over
	void CheckForSolved() {
		// Any arrangement whose edges all match counts as solved, not only the generated one. A
		// solve plays the sound and enters End with endFromPlaying true, so OnGUI awards it and
		// advances the level.
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) {
				if (!ValidSolutionAdjacents (i, j)) {
					return;
				}
			}
		}
		if (GameData.soundFXOn) {
			LevelCompleteSound.GetComponent<AudioSource> ().Play ();
		}
		endFromPlaying = true;
		gameState = GameState.End;
	}

	//Show the solution peek
	void ShowPeek() {
		// Hides each board tile and shows its solved twin. The peek is spent and saved here, when
		// it actually appears.
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) {
				Tiles[i, j].GameObject.SetActive(false);
				PeekTiles[i, j].GameObject.SetActive(true);
			}
		}
		peekVisible = true;
		GameData.peekUsed = true;
		GameData.peekCount--;
		DataIO.singleton.SaveAllData ();
	}

	//Hide the solution peek
	void HidePeek() {
		// Restores the board tiles; the spent peek is not returned.
		for (int i = 0; i < maxColumns; i++) {
			for (int j = 0; j < maxRows; j++) {
				PeekTiles[i, j].GameObject.SetActive(false);
				Tiles[i, j].GameObject.SetActive(true);
			}
		}
		peekVisible = false;
	}

	//If maxColumns/maxRows differ from last save/read, we must reset current level
	public void ReadAllData() {
		// Board size depends on the screen, so a level saved at another size cannot be laid out
		// here; it is discarded and the new size is saved.
		DataIO.singleton.ReadAllData ();
		if (GameData.maxColumns != maxColumns || GameData.maxRows != maxRows) {
			GameData.levelDrawn = false;
			GameData.maxColumns = maxColumns;
			GameData.maxRows = maxRows;
			DataIO.singleton.SaveAllData ();
		}
	}

	//Get the previously saved GameData if this is a new game
	public void GetAllData() {
		// Reads saved data only while GameData.newGame is set, then clears it, so later scene
		// loads use GameData as it stands. A level that still has to be drawn starts with no peek
		// used.
		if (GameData.newGame) {
			ReadAllData ();
			GameData.newGame = false;
		}
		if (!GameData.levelDrawn) {
			GameData.peekUsed = false;
		}
	}
}

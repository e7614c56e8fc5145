using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Scripts;

//The canvases' buttons: each sets what Game reads and hides its canvas
public class Buttons : MonoBehaviour {

	//Options menu
	public void OptionsLevelSelect () {
		GameData.levelSelectPressed = true;
		Hide ("OptionsMenu");
	}
	public void OptionsHelp () {
		GameData.helpPressed = true;
		Hide ("OptionsMenu");
	}
	public void OptionsAbout () {
		GameData.aboutPressed = true;
		Hide ("OptionsMenu");
	}
	public void OptionsClose () {
		Hide ("OptionsMenu");
	}

	//Settings keep the menu open
	public void OptionsSound () {
		GameData.soundFXOn = !GameData.soundFXOn;
		DataIO.singleton.SaveAllData ();
	}
	public void OptionsDifficulty (int difficulty) {
		GameData.difficulty = difficulty;
		DataIO.singleton.SaveAllData ();
	}

	//A tile's name holds its colours, so the level is drawn afresh in the new scheme
	public void OptionsColorScheme (int colorScheme) {
		GameData.colorScheme = colorScheme;
		GameData.levelDrawn = false;
		DataIO.singleton.SaveAllData ();
		SceneManager.LoadScene (Constants.sceneName);
	}

	//Level select: the level typed in its field, from 1 to the highest reached
	public void LevelSelectEnter (string typed) {
		int level;
		if (int.TryParse (typed, out level) && level >= 1 && level <= System.Math.Max (GameData.highestLevel, GameData.level)) {
			GameData.levelSelected = level;
			Hide ("LevelSelect");
		}
	}
	public void LevelSelectBack () {
		GameData.levelSelectExit = true;
		Hide ("LevelSelect");
	}
	public void LevelSelectYes () {
		GameData.levelSelectConfirm = true;
		Hide ("LevelSelectConfirm");
	}
	public void LevelSelectNo () {
		Hide ("LevelSelectConfirm");
	}

	public void HelpClose () {
		Hide ("HelpText");
	}
	public void AboutClose () {
		Hide ("AboutText");
	}

	//Peek dialogue
	public void PeekYes () {
		GameData.peekYesPressed = true;
		Hide ("PeekDialogue");
	}
	public void PeekRestartPartial () {
		GameData.restartPartialPressed = true;
		Hide ("PeekDialogue");
	}
	public void PeekRestartFull () {
		GameData.restartFullPressed = true;
		Hide ("PeekDialogue");
	}
	public void PeekCancel () {
		GameData.peekCancelPressed = true;
		Hide ("PeekDialogue");
	}

	//Peek fail
	public void PeekFailRestart () {
		GameData.restartFullPressed = true;
		Hide ("PeekFail");
	}
	public void PeekFailCancel () {
		Hide ("PeekFail");
	}

	private void Hide (string canvas) {
		GameObject.Find (canvas).GetComponent<Canvas> ().enabled = false;
	}
}

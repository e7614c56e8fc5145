namespace Assets.Scripts {
	//The states that Game switches on
	public enum GameState {
		Start,
		Playing,
		Animating,
		MassAnimating,
		Options,
		LevelSelect,
		/// <summary>
		/// Asks to play the typed level; No goes back to the game.
		/// </summary>
		LevelSelectConfirm,
		Help,
		About,
		PeekDialogue,
		PeekCountdown,
		Peeking,
		PeekFail,
		End,
		Advertising
	}
}

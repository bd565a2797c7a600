public static class Data
{
	/// <summary>
	/// Names serve as PlayerPrefs keys; renaming one loses its stored value.
	/// </summary>
	public enum Params
	{
		Coins,
		Experience,
		CurrentCity,
		SelectedCity,
		CurrentTrain,
		TutorialShown
	}
}

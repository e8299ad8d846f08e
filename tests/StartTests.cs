/*
 * Checks through the Play helper that a first start welcomes the player on level 1, that a chosen
 * level survives a restart without the dialog, and that a second config controller is ignored.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartWelcomesAndSecondStartsOnTheSavedLevel()
	{
		Play.Fresh();
		Play.Run("wait 1");
		Assert.Equal("Welcome to Note Rush!", Play.Dialog);
		Play.Run("answer 1");
		Assert.True(Play.Get<HomeScreen>("HomeScreen").Visible);
		Assert.Equal("1", Play.Get<UILabel>("Button - Level/Content/LevelLabel").text);

		// Picking the second level here is what the restart below must remember.
		Play.Run("tap OuterGameLoop btnChangeCurrentLevel", "tap LevelSelectionWidget2 SelectLevel");
		Play.Restart();
		Play.Run("wait 1");
		Assert.Null(Play.Dialog);
		Assert.Equal("2", Play.Get<UILabel>("Button - Level/Content/LevelLabel").text);
		Assert.Equal("LINES", Play.Get<UILabel>("HomeScreen/LevelInfo/LevelName").text);
		Play.NoErrors();

		// A second config controller is turned away; the scene's stays the one found.
		ConfigControllerSingleton kept = ConfigControllerSingleton.instance;
		new GameObject("Second").AddComponent<ConfigControllerSingleton>();
		Play.Run("wait 0.1");
		Assert.Same(kept, ConfigControllerSingleton.instance);
	}
}

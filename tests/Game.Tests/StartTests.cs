using UnityEngine;
using Xunit;

/// <summary>The start: the menu scene up to the home screen.</summary>
public class StartTests
{
	[Fact]
	public void OfflineLogInReachesTheHomeScreen()
	{
		using (new MenuGame(false))
		{
			MenuGame.LogInOffline("tester");
			Assert.True(MenuGame.Shown("panel_MainMenu"));
			Assert.Empty(Debug.Exceptions);
		}
	}
}

using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountTests
{
	[Fact]
	public void FirstStartGoesToRegisterAndRegistrationReachesGame()
	{
		GameRun.FirstStart();
		Assert.Equal("Register", SceneManager.GetActiveScene().name);

		string nick = GameRun.NewPlayer();
		Assert.Equal(nick, Player.Instance.nick);
		Assert.Equal(10000UL, Player.Instance.money);
		Assert.Equal(25L, Player.Instance.crystals);
		lock (GameRun.Server.State)
			Assert.True(GameRun.Server.State.Players.ContainsKey(nick));
	}
}

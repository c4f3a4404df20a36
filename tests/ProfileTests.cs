/*
 * Checks the player list: a first launch gives one editable Player1 without a delete button.
 * Players can be created, deleted, renamed and selected. A restart shows the welcome instead of
 * the list, and changing player highlights the current one.
 */
using System.Linq;
using TMPro;
using Xunit;

public class ProfileTests
{
	static string[] Players()
	{
		return Program.All().Where(go => go.GetComponent<RoadTrip2017.Views.Player>() != null).Select(go => go.name).ToArray();
	}

	[Fact]
	public void FirstLaunchMakesAnEditablePlayer1AndPlayersAreKept()
	{
		var path = Game.Start();
		Assert.Equal(new[] { "Player1" }, Players());
		Assert.True(Game.Get<TMP_InputField>("Player1/playerName").IsInteractable());
		Assert.Null(Program.Find("Player1/deleteButton"));
		Game.Click("createNewPlayerButton");
		Game.Click("createNewPlayerButton");
		Game.Click("Player2/deleteButton");
		// Player3's name stays locked until its edit button is clicked.
		Game.Click("Player3");
		Assert.False(Game.Get<TMP_InputField>("Player3/playerName").IsInteractable());
		Game.Click("Player3/editButton");
		Game.Set("Player3/playerName", "Bob");
		Game.Click("selectPlayerButton");
		Assert.Equal("Welcome, Bob!", Game.Get<TextMeshProUGUI>("welcomeLabel").text);
		Game.Start(path);
		Assert.Empty(Players());
		Assert.Equal("Welcome, Bob!", Game.Get<TextMeshProUGUI>("welcomeLabel").text);
		Game.Click("changePlayerButton");
		Assert.Equal(new[] { "Player1", "Bob" }, Players());
		Assert.NotNull(Program.Find("Bob/highlight"));
		Assert.Null(Program.Find("Player1/highlight"));
	}
}

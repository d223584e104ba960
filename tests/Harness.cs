using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shared by every area's tests: starts the game as the program does and drives it through the
/// runner's commands.
/// </summary>
public static class Harness
{
	/// <summary>
	/// A clean engine and a fresh empty data folder, then the program's start up to the main menu.
	/// </summary>
	public static void Boot()
	{
		var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
		Headless.Reset();
		Headless.lastException = null;
		Runner.Start();
		if (!UIManager.instance.menuView.isOn)
			throw new Exception("the main menu did not show");
	}

	/// <summary>
	/// From the main menu through the players screen (one slot per entry: false = human,
	/// true = bot) and the character screens to the first turn of a human, with the HUD shown.
	/// No entries make one human.
	/// </summary>
	public static void NewGame(params bool[] bots)
	{
		if (bots.Length == 0)
			bots = new[] { false };
		Call("MenuView.NewGame");
		// Slot 0 starts as a human and the others empty; each press moves empty, human, bot on.
		for (int i = 0; i < bots.Length; i++)
			for (int press = i == 0 ? 1 : 0; press < (bots[i] ? 2 : 1); press++)
				Call("PlayersCountView.ClickOnPlayerButton", i.ToString());
		Call("PlayersCountView.ClickOnNextButton");
		for (int i = 0; i < bots.Length; i++)
			Call("CharacterView.NextCharacter");
		for (int frame = 0; frame < 3600 && !HumanTurn(); frame++)
			Headless.Frame();
		if (!UIManager.instance.balanceView.isOn)
			throw new Exception("the HUD did not show");
	}

	public static void Wait(float seconds)
	{
		Headless.Wait(seconds);
	}

	/// <summary>
	/// The first live object of type T, active or not.
	/// </summary>
	public static T Find<T>() where T : UnityEngine.Object
	{
		return Headless.LiveObjects().OfType<T>().FirstOrDefault();
	}

	/// <summary>
	/// The runner's call: "Type.Method" or "Type#n.Method" with its arguments; returns the result.
	/// </summary>
	public static object Call(string typeDotMethod, params string[] args)
	{
		var result = Runner.Call(typeDotMethod, args);
		Headless.Frame();
		return result;
	}

	static bool HumanTurn()
	{
		return UIManager.instance.balanceView.isOn && GameManager.instance.state == GameState.Waiting && !Player.currentPlayer.isBot;
	}
}

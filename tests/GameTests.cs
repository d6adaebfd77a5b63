/*
 * End-to-end tests that drive the game through the player's typed commands, as a user would, and
 * check the board, texts, panels, scene and printed output. Each test starts at the splash scene
 * with its own prefs file and captured console. Helpers turn board cells into taps, recolour the
 * board into known groups, and read back the selection and the effects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The engine's state is shared: the tests of this one class run in turn.
public class GameTests {

	StringWriter output = new StringWriter();

	public GameTests() {
		// A fresh empty temp file makes GetInt return its default, so no best score carries over
		// between tests.
		PlayerPrefs.path = Path.GetTempFileName();
		Console.SetOut(output);
		Player.Start();
	}

	static void Play(params string[] commands) {
		foreach (var command in commands)
			Player.Command(command);
	}

	static void Tap(int x, int y) {
		// The board's lower-left corner is at pixel (40, 200) and cells are 40 pixels wide, so
		// adding 20 hits a cell's centre: Tap(1, 0) taps pixel (100, 220).
		Play("tap " + (60 + 40 * x) + " " + (220 + 40 * y));
	}

	static void TapTwice(int x, int y) {
		Tap(x, y);
		Tap(x, y);
	}

	static Main Game() {
		return Engine.objects.Select(o => o.GetComponent<Main>()).First(m => m != null);
	}

	/// <summary>
	/// Colours the board green and red by turns, no two alike side by side, but for the cells given
	/// as colour, column and row ("b09" is blue at column 0, row 9) or as colour and column.
	/// </summary>
	static void Arrange(string cells) {
		// From the splash scene, one second reaches the menu, and startGame loads the game.
		if (Engine.level == 0)
			Play("wait 1", "click startGame");
		var board = Player.Board();
		for (int x = 0; x < 10; x++)
			for (int y = 0; y < 10; y++)
				board[x, y].colorType = (x + y) % 2 == 0 ? Block.ColorType.COLOR_GREEN : Block.ColorType.COLOR_RED;
		foreach (var cell in cells.Split(' '))
			for (int y = 0; y < 10; y++)
				if (cell.Length == 2 || cell[2] - '0' == y)
					board[cell[1] - '0', y].colorType = (Block.ColorType)"bgpry".IndexOf(cell[0]);
	}

	static string Selected() {
		var board = Player.Board();
		// Pairs come out column by column, so three blocks read "00 01 10".
		return string.Join(" ", from x in Enumerable.Range(0, 10) from y in Enumerable.Range(0, 10)
			where board[x, y] != null && board[x, y].state == Block.StateType.STATE_SELECTED select "" + x + y);
	}

	static GameObject[] Effects() {
		// Only clones count, because the candyFX prefab was taken out of the scene.
		return Engine.objects.Where(o => o.GetComponent<ParticleDisabler>() != null).ToArray();
	}

	// Groups: 12 blue (column 0 and two more), 10 yellow (column 9), 2 purple.
	const string Groups = "b0 b10 b11 y9 p59 p69";

	[Fact]
	public void SplashReportsAndKeepsTheScreenAwakeThenLoadsTheMenuAfterASecond() {
		Assert.Contains("Analytics: tracking started", output.ToString());
		Assert.Contains("Analytics: view Splash Scene", output.ToString());
		Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
		// 0.9 seconds is 29 frames of 1/32 second, still short of the splash's second.
		Play("wait 0.9");
		Assert.Equal(0, Engine.level);
		Play("wait 0.2");
		Assert.Equal(1, Engine.level);
	}

	[Fact]
	public void MenuRatesQuitsAndStartsTheGame() {
		Play("wait 1", "click clickRateApp");
		Assert.Contains("OpenURL market://details?id=", output.ToString());
		Play("key escape");
		Assert.True(Engine.quit);
		// Escape on the menu quits, and Run stops frames while quit is set, so it is cleared
		// first.
		Engine.quit = false;
		Play("click startGame");
		Assert.Equal(2, Engine.level);
		Assert.Equal(100, Player.Board().Cast<Block>().Count(b => b != null));
	}

	[Fact]
	public void TapSelectsTheTouchedGroupAndShowsItsScore() {
		Arrange("b00 b10 b01 b21 y89 y99");
		Tap(1, 0);
		Assert.Equal("00 01 10", Selected());
		// The asserted scores fit n * (n - 1): 3 blocks give 6, 2 give 2, 12 give 132 and 10 give
		// 90.
		Assert.Equal("6", Game().currentScore.text);
		Tap(9, 9);
		Assert.Equal("89 99", Selected());
		Assert.Equal("2", Game().currentScore.text);
	}

	[Fact]
	public void SecondTapPopsTheGroupAndTheBoardFallsClosesUpAndRefills() {
		Arrange(Groups);
		var before = Player.Board();
		TapTwice(0, 0);
		Assert.Equal("132", Game().score.text);
		Assert.Equal("0", Game().currentScore.text);
		var drawn = Effects().Where(o => o.activeSelf).Select(o => o.transform.position.x + "," + o.transform.position.y);
		var popped = new[] { before[1, 0], before[1, 1] }.Concat(Enumerable.Range(0, 10).Select(y => before[0, y]));
		// Blocks are 64 units with their pivot at the lower-left, so each effect sits at its
		// block's centre, 32 units in.
		Assert.Equal(popped.Select(b => b.transform.position.x + 32 + "," + (b.transform.position.y + 32)).OrderBy(p => p), drawn.OrderBy(p => p));
		Assert.DoesNotContain(popped.First().gameObject, Engine.objects);
		Play("wait 2");
		var after = Player.Board();
		for (int y = 0; y < 10; y++) {
			// Column 0 empties and the columns close up leftward. Column 1's blocks drop two rows
			// into column 0, leaving its top two rows empty.
			Assert.Same(y < 8 ? before[1, y + 2] : null, after[0, y]);
			for (int x = 1; x < 9; x++)
				Assert.Same(before[x + 1, y], after[x, y]);
		}
		var refill = Enumerable.Range(0, 10).Count(y => after[9, y] != null);
		Assert.InRange(refill, 1, 9);
		// The empty cell just above the count shows the refill stacks from the bottom without
		// reaching the top.
		Assert.Null(after[9, refill]);
		Assert.Equal(Engine.objects.Count(o => o.GetComponent<Block>() != null), after.Cast<Block>().Count(b => b != null));
		// Blocks rest on a 64-unit grid centred on 0: cell (0, 0) is at (-320, -320).
		for (int x = 0; x < 10; x++)
			for (int y = 0; y < 10; y++)
				if (after[x, y] != null)
					Assert.Equal((x * 64 - 320f, y * 64 - 320f), (after[x, y].transform.position.x, after[x, y].transform.position.y));
	}

	/// <summary>
	/// The only group is the blue pair at the top left; popping it leaves none.
	/// </summary>
	static void PopTheLastPair() {
		Arrange("b09 b19");
		TapTwice(0, 9);
		Play("wait 2");
	}

	[Fact]
	public void GameOverShowsTheBestScoreAndTakesNoMoreTaps() {
		PopTheLastPair();
		Assert.True(Game().panelGameOver.activeSelf);
		Assert.Equal("2", Game().bestScoreTextOnPanel.text);
		Assert.Null(Player.Board()[0, 9]);
		Tap(5, 5);
		Assert.Equal("", Selected());
	}

	[Fact]
	public void BestScoreIsKeptOnlyWhenHigher() {
		// A stored 50 outranks the pair's 2.
		PlayerPrefs.SetInt("BEST_SCORE", 50);
		PopTheLastPair();
		Assert.Equal("50", Game().bestScoreTextOnPanel.text);
	}

	[Fact]
	public void ButtonsShowAndHideSettingsPlayAgainAndGoBackToTheMenu() {
		Arrange(Groups);
		Play("key escape");
		Assert.True(Game().panelSettings.activeSelf);
		Play("click clickHideSettingsPanel");
		Assert.False(Game().panelSettings.activeSelf);
		Play("click clickShowSettingsPanel");
		Assert.True(Game().panelSettings.activeSelf);
		TapTwice(0, 0);
		var old = Engine.objects.Where(o => o.GetComponent<Block>() != null).ToList();
		Play("click clickPlayAgain");
		Assert.False(Game().panelSettings.activeSelf);
		Assert.Equal("0", Game().score.text);
		Assert.Equal(100, Player.Board().Cast<Block>().Count(b => b != null && !old.Contains(b.gameObject)));
		Arrange(Groups);
		TapTwice(9, 0);
		Play("click clickBackToMainMenu");
		Assert.Equal(1, Engine.level);
		// The 132 from the round abandoned by clickPlayAgain does not count; the 90 from the
		// yellow column does.
		Assert.Equal(90, Main.getBestScore());
	}

	[Fact]
	public void TapsThatPopNothing() {
		Arrange("y89 y99 p59 p69");
		TapTwice(5, 5);
		// A lone block stays selected on the second tap instead of popping.
		Assert.Equal("55", Selected());
		TapTwice(9, 9);
		Play("wait 2");
		var board = Player.Screen();
		Tap(9, 9);
		// These pixels fall outside the board, which spans 40 to 440 across and 200 to 600 up.
		Play("tap 10 10", "tap 470 790");
		Assert.Equal(board, Player.Screen());
		Assert.Equal("2", Game().score.text);
	}

	[Fact]
	public void AnEffectSlotIsReusedOnlyOnceSwitchedOff() {
		Arrange(Groups);
		TapTwice(0, 0);
		var first = Effects()[0].transform.position;
		TapTwice(8, 0);
		Assert.Equal(20, Effects().Count(o => o.activeSelf));
		// The first slot is still playing, so the second pop places its effects in other slots.
		Assert.Equal(first, Effects()[0].transform.position);
		// Each effect plays for one second.
		Play("wait 1");
		Assert.Equal(0, Effects().Count(o => o.activeSelf));
		TapTwice(4, 9);
		Assert.NotEqual(first, Effects()[0].transform.position);
	}

	[Fact]
	public void LoggerFormatsStringsPassesOthersAndLeavesOutWhatNoSymbolKeeps() {
		Logger.log("{0} of {1}", 3, 4);
		Logger.log(new StringBuilder("{0}"));
		Logger.warn("warned");
		Logger.error("failed");
		Logger.assert(false, "x < y", false);
		Logger.assert(true, "true", false);
		// Earlier splash output is cut off, and carriage returns are stripped for platform line
		// endings. The format arguments are applied, the StringBuilder passes through unformatted,
		// and only the failing assert adds a line.
		Assert.Equal("3 of 4\n{0}\nError: assert failed! x < y\n", output.ToString().Substring(output.ToString().IndexOf("3 of 4")).Replace("\r", ""));
	}
}

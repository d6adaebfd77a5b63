// Stand-in for Unity's player, the host that loads the build's scenes and calls the scripts; it is
// not rebuilt. Scenes are built in code with the fields their scene files would set. It reads one
// command a line (tap X Y, key escape, click NAME, wait S), runs the frames and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player {

	public static string[] scenes = { "Splash", "MainMenu", "Game" };

	public static void Main(string[] args) {
		Start();
		Console.Write(Screen());
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Command(line);
			if (!Engine.quit)
				Console.Write(Screen());
		}
	}

	public static void Start() {
		Engine.buildLevel = Build;
		Engine.quit = false;
		Engine.Load(0);
		Run(1);
	}

	public static void Command(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var command = words.Length > 0 ? words[0] : "";
		if (command == "tap") {
			var position = new Vector2(Number(words[1]), Number(words[2]));
			foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended }) {
				Input.touches = new[] { new Touch { position = position, phase = phase } };
				Run(1);
			}
		} else if (command == "key") {
			Input.keyDown = Enum.Parse<KeyCode>(words[1], true);
			Run(1);
		} else if (command == "click") {
			// As a UI button's OnClick: the public method of the scene's script.
			var script = Engine.objects.SelectMany(o => o.components).FirstOrDefault(c => c is MonoBehaviour && c.GetType().GetMethod(words[1], Type.EmptyTypes) != null);
			if (script == null) {
				Console.WriteLine("no button " + words[1]);
				return;
			}
			script.GetType().GetMethod(words[1], Type.EmptyTypes).Invoke(script, null);
			Run(1);
		} else if (command == "wait") {
			Run((int)Math.Ceiling(Number(words[1]) / Time.deltaTime));
		} else if (command != "") {
			Console.WriteLine("commands: tap X Y, key escape, click NAME, wait S");
		}
	}

	/// <summary>
	/// A loaded level is shown after its first frame, as Unity renders it.
	/// </summary>
	static void Run(int frames) {
		bool loaded = false;
		for (int i = 0; (i < frames || loaded) && !Engine.quit; i++)
			loaded = Engine.Frame();
	}

	static float Number(string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The build's scene list: 0 Splash, 1 MainMenu, 2 Game.
	/// </summary>
	public static void Build(int level) {
		if (level == 0)
			new GameObject("SplashScene").AddComponent<SplashScene>().levelPosition = 1;
		if (level == 1)
			new GameObject("MainMenuScene").AddComponent<MainMenuScene>();
		if (level != 2)
			return;
		// A 480 by 800 screen shows 768 by 1280 units: a cell is 40 pixels, the board's lower-left
		// corner is at pixel (40, 200).
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -10);
		camera.orthographicSize = 640;
		var main = new GameObject("Main").AddComponent<Main>();
		var fx = Prefab("candyFX");
		fx.AddComponent<ParticleSystem>();
		fx.AddComponent<ParticleDisabler>();
		main.candyFX = fx.transform;
		var blocks = new Block[5];
		for (int i = 0; i < blocks.Length; i++) {
			// The pivot is the lower-left corner.
			blocks[i] = Prefab("block").AddComponent<Block>();
			blocks[i].colorType = (Block.ColorType)i;
			blocks[i].gameObject.AddComponent<Renderer>().bounds.size = new Vector3(global::Main.BLOCK_SIZE, global::Main.BLOCK_SIZE, 0);
		}
		main.block_blue = blocks[0];
		main.block_green = blocks[1];
		main.block_purple = blocks[2];
		main.block_red = blocks[3];
		main.block_yellow = blocks[4];
		main.score = Label("score", null);
		main.currentScore = Label("currentScore", null);
		main.panelGameOver = new GameObject("panelGameOver");
		main.bestScoreTextOnPanel = Label("bestScoreTextOnPanel", main.panelGameOver);
		main.panelSettings = new GameObject("panelSettings");
	}

	static GameObject Prefab(string name) {
		var prefab = new GameObject(name);
		Engine.objects.Remove(prefab);
		return prefab;
	}

	static Text Label(string name, GameObject panel) {
		var label = new GameObject(name).AddComponent<Text>();
		if (panel != null)
			label.transform.parent = panel.transform;
		return label;
	}

	/// <summary>
	/// The blocks by the cell that their position puts them in.
	/// </summary>
	public static Block[,] Board() {
		int width = global::Main.WIDTH, height = global::Main.HEIGHT;
		float size = global::Main.BLOCK_SIZE;
		var board = new Block[width, height];
		foreach (var o in Engine.objects.Where(o => o.activeSelf && o.GetComponent<Block>() != null)) {
			int x = Mathf.FloorToInt((o.transform.position.x + size / 2) / size) + width / 2;
			int y = Mathf.FloorToInt((o.transform.position.y + size / 2) / size) + height / 2;
			if (x >= 0 && y >= 0 && x < width && y < height)
				board[x, y] = o.GetComponent<Block>();
		}
		return board;
	}

	/// <summary>
	/// The scene's name; in the game the board, top row first; each text and panel that shows.
	/// </summary>
	public static string Screen() {
		var screen = new StringBuilder("== " + scenes[Engine.level] + " ==\n");
		if (Engine.level == 2) {
			var board = Board();
			for (int y = board.GetLength(1) - 1; y >= 0; y--) {
				for (int x = 0; x < board.GetLength(0); x++) {
					var block = board[x, y];
					char letter = block == null ? '.' : "bgpry"[(int)block.colorType];
					screen.Append(block != null && block.state == Block.StateType.STATE_SELECTED ? char.ToUpper(letter) : letter);
				}
				screen.Append('\n');
			}
		}
		foreach (var o in Engine.objects.Where(o => o.activeSelf)) {
			var parent = o.transform.parent;
			if (o.name.StartsWith("panel"))
				screen.Append(o.name + "\n");
			else if (o.GetComponent<Text>() != null && (parent == null || parent.gameObject.activeSelf))
				screen.Append(o.name + ": " + o.GetComponent<Text>().text + "\n");
		}
		return screen.ToString();
	}
}

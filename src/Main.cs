/*
 * Runs one game scene on a WIDTH by HEIGHT grid of blocks: Start deals random prefabs into
 * _blocks, Update turns the end of the first touch into a cell, and OnClick selects a same-colour
 * group on one tap and pops it on the next. A pop scores n*(n-1), drops blocks down and slides
 * columns left. CheckFailSituation then raises _fail when only single blocks remain; otherwise
 * AddColumnsIfNeeds refills empty columns. While _fail holds, Update shows the game-over panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Main : MonoBehaviour {
	
	public Transform candyFX;
	/// <summary>
	/// Pool of 20 effect copies built in Awake; curCandyFX is the next slot DrawCandyFX tries,
	/// wrapping back to 0.
	/// </summary>
	private Transform[] preLoadedCandyFX;
	private int curCandyFX;



	public GameObject panelGameOver;
	public GameObject panelSettings;
	public Text bestScoreTextOnPanel;
	
	private static string bestScoreKey="BEST_SCORE";
	
	public static int getBestScore(){
		return PlayerPrefs.GetInt(bestScoreKey,0);	
	}
	
	/// <summary>
	/// Writes only a higher value, so calling it every game-over frame or on leaving the scene
	/// never lowers the record.
	/// </summary>
	public static void setBestScore(int value){
		if(value > getBestScore())
			PlayerPrefs.SetInt(bestScoreKey,value);
	}
	
	
	public Block block_blue;
	public Block block_green;
	public Block block_purple;
	public Block block_red;
	public Block block_yellow;
	
	public Text score;
	
	public Text currentScore;

	/// <summary>
	/// Cell (x, y) sits at BLOCK_SIZE*x - WIDTH/2*BLOCK_SIZE, and the same for y; WIDTH/2 is
	/// integer division, so with 10 and 64 the offset is 320 and column 0 sits at -320.
	/// </summary>
	public static int WIDTH = 10;
	public static int HEIGHT = 10;
	public static float BLOCK_SIZE = 64;
	
	private int _score;
	
	private Block[,] _blocks;
	/// <summary>
	/// Set by CheckFailSituation and cleared by startNew; while it is set, Update ignores touches.
	/// </summary>
	private bool _fail;
	private bool _renew;
	
	void Awake(){
		InstantiatePrefabs ();
	}

	public void InstantiatePrefabs(){
		preLoadedCandyFX = new Transform[20]; 
		for( int i=0; i < preLoadedCandyFX.Length; i++){
			preLoadedCandyFX[i] =  (Transform)Instantiate( candyFX, Vector3.zero, Quaternion.identity );
			preLoadedCandyFX[i].transform.parent = transform;
			preLoadedCandyFX[i].gameObject.SetActive(false);
		}
	}

	public void DrawCandyFX( Vector3 position )
	{
		// If the slot at the cursor is still active, nothing is drawn and the cursor stays put, so
		// while all 20 are busy, pops show no effect.
		if(curCandyFX >= preLoadedCandyFX.Length)
			curCandyFX=0;
		
		if(!preLoadedCandyFX[curCandyFX].gameObject.activeSelf)
		{
			preLoadedCandyFX[ curCandyFX ].gameObject.SetActive( true );
			preLoadedCandyFX[ curCandyFX ].position = position;
			curCandyFX++;
		}
	}


	// Use this for initialization
	void Start () {
		AndroidGoogleAnalytics.instance.SendView( "Game Scene" );
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		_fail = false;
		_renew = false;
		panelGameOver.SetActive(false);
		panelSettings.SetActive(false);
		
		_blocks = new Block[WIDTH,HEIGHT];
		startNew ();
	}

	void OnGUI(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			panelSettings.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (_fail && _renew) {
			ClearAll();
			startNew();
			_renew = false;
		} else if (_fail && !_renew) {
			// Runs every frame while the game is lost, so the record and panel text stay refreshed
			// until a button restarts through startNew.
			setBestScore(_score);
			bestScoreTextOnPanel.text = getBestScore().ToString();
			panelGameOver.SetActive(true);
		}else if( Input.touchCount > 0 ){  
			UnityEngine.Touch touch = Input.GetTouch(0);  
			Finger finger= new Finger();  
			finger.x = touch.position.x;  
			finger.y = touch.position.y;  
			
			if(touch.phase == TouchPhase.Began){  
				HandleTouchBegan(finger);  
			}  
			if(touch.phase == TouchPhase.Moved){  
				HandleTouchMoved(finger);  
			}  
			if(touch.phase == TouchPhase.Ended){  
				HandleTouchEnded(finger);  
			}  
			if(touch.phase == TouchPhase.Canceled){  
				HandleTouchCanceled(finger);  
			}  
		}  
	}  
	public void HandleTouchBegan(Finger f) {  
	}  
	
	public void HandleTouchMoved(Finger f) {  
	}  
	
	public void HandleTouchEnded(Finger f) {  
		Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(f.x, f.y));  
		
		// Inverts the placement offset: with WIDTH 10 and BLOCK_SIZE 64, a world x of 10 gives (10
		// + 320) / 64 = 5.16, floored to column 5, whose block sits at x 0; OnClick drops results
		// outside the grid.
		int x = Mathf.FloorToInt((p.x + WIDTH/2*BLOCK_SIZE)/BLOCK_SIZE);
		int y = Mathf.FloorToInt((p.y + HEIGHT/2*BLOCK_SIZE)/BLOCK_SIZE);

		OnClick (x, y);
	} 
	
	public void HandleTouchCanceled(Finger f) {  
	}

	private void OnClick(int x, int y){
		if (x < 0 || y < 0 || x >= WIDTH || y >= HEIGHT) {
			return;
		}
		
		var block = _blocks [x, y];
		
		if (block == null) {
			return;
		}
		
		// A first tap selects the group; a tap on a selected block pops it, and fail is judged
		// before refilling, so a lost board gets no new columns.
		if (block.state == Block.StateType.STATE_NORMAL) {
			CancelAllOtherSelectedBlocks ();
			SelectThisBlock (x,y);
		} else {
			PopThisBlock(x,y);			
			CheckFailSituation();
			AddColumnsIfNeeds();
		}
	}
	
	private void AddColumnsIfNeeds(){
		if(!_fail){
			for (int x = 0; x < WIDTH; x++) {
				if(_blocks[x,0] == null){
					// Integer Range excludes the upper bound, so a refilled column gets 1 to
					// HEIGHT-1 blocks.
					int height = UnityEngine.Random.Range(1, HEIGHT);
					for (int y = 0; y < height; y++) {
						float xV = BLOCK_SIZE * x - WIDTH/2*BLOCK_SIZE;
						float yV = BLOCK_SIZE * y - HEIGHT/2*BLOCK_SIZE;
						// Each block spawns 1000 units above its cell and tweens down over one
						// second after a one-second delay, once the pop's falls are done.
						_blocks[x,y] = Instantiate(GetRandomBlock(),new Vector3(xV,yV+1000f,y),Quaternion.identity) as Block;
						Hashtable props = new Hashtable();
						props.Add("y", yV);
						props.Add("time", 1);
						props.Add("delay", 1);	
						
						iTween.MoveTo(_blocks[x,y].gameObject, props);
					}
				}
			}
		}
	}
	
	private void CancelAllOtherSelectedBlocks(){
		for (int x = 0; x < WIDTH; x++) {
			for (int y = 0; y < HEIGHT; y++) {
				if(_blocks[x,y] != null){
					_blocks[x,y].state = Block.StateType.STATE_NORMAL;			
				}
			}	
		}
	}
	
	private void SelectThisBlock (int x, int y) {
		var groupIndexList = GetAdjacentBlocks(x,y);
		// Previews the same n*(n-1) that PopThisBlock adds: a group of 4 shows 12, and a lone
		// block shows 0.
		currentScore.text = (groupIndexList.Count * (groupIndexList.Count - 1)).ToString();

		foreach (var i in groupIndexList) {
			_blocks[i.x, i.y].state = Block.StateType.STATE_SELECTED;			
		}
	}
	
	private void PopThisBlock(int x, int y) {
		var groupIndexList = GetAdjacentBlocks (x, y);

		// A lone block cannot pop; it stays selected and the board is unchanged.
		if (groupIndexList.Count <= 1) {
			return;
		}				
			
		_score += groupIndexList.Count * (groupIndexList.Count-1);
		score.text = _score.ToString();
		currentScore.text = "0";

		foreach(var i in groupIndexList){

			Vector3 size = _blocks[i.x,i.y].gameObject.renderer.bounds.size;

			float posX = _blocks[i.x,i.y].gameObject.transform.position.x + size.x/2;
			float posY = _blocks[i.x,i.y].gameObject.transform.position.y + size.y/2;
			float posZ = _blocks[i.x,i.y].gameObject.transform.position.z ;
			
			DrawCandyFX(new Vector3(posX,posY,posZ));

			Destroy(_blocks[i.x,i.y].gameObject);
			_blocks[i.x,i.y] = null;				
		}

		
		// Vertical collapse: each empty cell takes the nearest block above it.
		bool blocksFell = false;
		// If the upward scan reaches HEIGHT, everything above is empty and the row loop stops.
		// Example: with A at row 0, gaps at rows 1 and 2 and B at row 3, B moves to row 1 and row
		// 3 is emptied.
		for (int col = 0; col < WIDTH; col++) {
			for (int row = 0; row < HEIGHT; row++) {
				if(_blocks[col,row] == null){
					int j=row+1;
					
					for (; j < HEIGHT && _blocks[col,j] == null; j++);
					
					if(j == HEIGHT){
						break;
					}
					
					var newX = BLOCK_SIZE * col - WIDTH/2*BLOCK_SIZE;
					var newY = BLOCK_SIZE * row - HEIGHT/2*BLOCK_SIZE;
					_blocks[col,row] = _blocks[col,j];
					_blocks[col,j] = null;								
					iTween.MoveTo(_blocks[col,row].gameObject, new Vector3(newX, newY, 0),1);
					blocksFell = true;					
				}
			}
		}
		
		// A column left empty by the falls has an empty bottom cell. It takes every row of the
		// next non-empty column to its right, and that column is filled in turn later, so columns
		// pack left until none remain.
		for (int col = 0; col < WIDTH; col++) {
			if(_blocks[col,0] == null){
				int j=col+1;
				for (; j < WIDTH && _blocks[j,0] == null; j++);				
				if(j == WIDTH){
					break;
				}				
				for(int row = 0; row < HEIGHT; row++){
					_blocks[col,row] = _blocks[j,row];
					_blocks[j,row] = null;
					
					if(_blocks[col,row] != null){
						var newX = BLOCK_SIZE * col - WIDTH/2*BLOCK_SIZE;
						Hashtable props = new Hashtable();
						props.Add("x", newX);
						props.Add("time", 1);	
						// When blocks also fell, the slide waits one second so it begins after the
						// falls.
						if(blocksFell)
							props.Add("delay", 1);	
						
						iTween.MoveTo(_blocks[col,row].gameObject, props);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns left, up, right and down; out-of-grid indices are included, and GetAdjacentBlocks
	/// filters them.
	/// </summary>
	private Index[] GetNeighbours(Index current) {
		return new[] {
			new Index(current.x - 1, current.y ),
			new Index(current.x, current.y +1 ),
			new Index(current.x + 1, current.y ),
			new Index(current.x, current.y -1 ),
		};
	}
	
	private Block GetRandomBlock() {
		var index = UnityEngine.Random.Range (0, 5);
		if (index == 0) {
			return block_blue;
		} else if (index == 1) {
			return block_green;
		} else if (index == 2) {
			return block_purple;
		} else if (index == 3) {
			return block_red;
		} else {
			return block_yellow;
		}
	}
	
	/// <summary>
	/// Breadth-first flood fill from (x, y) over neighbours of equal colorType, with toVisitIndex
	/// as the queue; marking cells when they are queued adds each one only once. The start cell is
	/// always returned and must be non-null, since its colorType is read.
	/// </summary>
	private List<Index> GetAdjacentBlocks(int x, int y) {		
		bool[,] marked = new bool[WIDTH,HEIGHT];		
		for (int i = 0; i < WIDTH; i++) {
			for (int j = 0; j < HEIGHT; j++) {
				marked[i,j] = false;
			}
		}
		
		Block currentColorBlock = _blocks[x,y];		
		List<Index> retVal = new List<Index>();
		List<Index> toVisitIndex = new List<Index>();
		
		var initialIndex = new Index(x, y);
		toVisitIndex.Add(initialIndex);		
		marked [initialIndex.x, initialIndex.y] = true;
		
		while (toVisitIndex.Count != 0){
			Index current = toVisitIndex[0];
			toVisitIndex.RemoveAt(0);
			
			retVal.Add (current);						
			
			foreach(var adjIndex in this.GetNeighbours(current)){
				if(adjIndex.x >= 0 && adjIndex.x < WIDTH && adjIndex.y >= 0 && adjIndex.y < HEIGHT && 
					marked[adjIndex.x,adjIndex.y] == false && 
					_blocks[adjIndex.x,adjIndex.y] != null && 
					_blocks[adjIndex.x,adjIndex.y].colorType == currentColorBlock.colorType){
					
					toVisitIndex.Add(adjIndex);
					marked[adjIndex.x,adjIndex.y] = true;
				}
			}
			
			
		}	

		return retVal;
	}
	
	
	/// <summary>
	/// Flood-fills from each unmarked block to count groups, then counts blocks; equal counts mean
	/// every group is a single block, so no pop remains. An empty board gives 0 and 0 and also sets
	/// _fail.
	/// </summary>
	private void CheckFailSituation(){
		
		bool[,] marked = new bool[WIDTH,HEIGHT];		
		for (int i = 0; i < WIDTH; i++) {
			for (int j = 0; j < HEIGHT; j++) {
				marked[i,j] = false;
			}
		}
		
		var groupCount = 0;
		for (int i = 0; i < WIDTH; i++) {
			for (int j = 0; j < HEIGHT; j++) {
				if(marked[i,j] == false && _blocks[i,j] != null){
					groupCount++;
					var retVal = GetAdjacentBlocks(i,j);
					foreach(var index in retVal){
						marked[index.x,index.y] = true;
					}
				}
			}
		}
		
		var blockCount = 0;
		for (int i = 0; i < WIDTH; i++) {
			for (int j = 0; j < HEIGHT; j++) {
				if(_blocks[i,j] != null){
					blockCount++;
				}
			}
		}
		
		if(groupCount == blockCount){
			_fail = true;
		}
	}
	
	private void ClearAll (){
		for (int x = 0; x < WIDTH; x++) {
			for (int y = 0; y < HEIGHT; y++) {
				if(_blocks[x,y] != null){
					Destroy(_blocks[x,y].gameObject);
					_blocks[x,y] = null;
				}
			}	
		}
			
	}
		
	/// <summary>
	/// Overwrites every cell without destroying its block, so callers first empty the grid with
	/// ClearAll or, as Start does, use a fresh array.
	/// </summary>
	private void startNew (){
		panelGameOver.SetActive(false);
		panelSettings.SetActive(false);
		
		for (int x = 0; x < WIDTH; x++) {
			for (int y = 0; y < HEIGHT; y++) {
				float xV = BLOCK_SIZE * x - WIDTH/2*BLOCK_SIZE;
				float yV = BLOCK_SIZE * y - HEIGHT/2*BLOCK_SIZE;
				_blocks[x,y] = Instantiate(GetRandomBlock(),new Vector3(xV,yV,0f),Quaternion.identity) as Block;
			}
		}
		_score = 0;
		score.text = _score.ToString();
		currentScore.text = "0";
		_fail = false;
	}
	
	public void clickBackToMainMenu(){
		setBestScore(_score);
		Application.LoadLevel(1);
	}
	
	public void clickPlayAgain(){
		panelSettings.SetActive(false);
		panelGameOver.SetActive(false);
		ClearAll();
		startNew();
	}
	
	public void clickShowSettingsPanel(){
		panelSettings.SetActive(true);
	}
	
	public void clickHideSettingsPanel(){
		panelSettings.SetActive(false);
	}
	
}

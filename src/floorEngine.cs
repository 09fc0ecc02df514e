/*
 * Builds a level's floor as a grid of cube tiles and tracks how many remain. GenerateProceduralMap
 * sets up one template cube with physics, audio and a tileController, cuts random rectangular
 * holes, and clones the template into every free cell. It may also place teleports, repairers and
 * gifts, then adds rows and columns past the grid edge to replace the cells lost to holes. Start
 * must run first, because it finds the player and computes floorY. The tilesLeft setter then
 * updates the interface and reports completion once when few enough tiles remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class floorEngine : MonoBehaviour {

	public 	List <TilePos> tilesPositions 			= new List<TilePos>();
	public 	int 	 tilesTotal;
	/// <summary>
	/// Values above tilesTotal are ignored, so tilesTotal must be counted before tilesLeft is
	/// reset. Each accepted value refreshes the interface and rechecks completion.
	/// </summary>
	public 	int 	 tilesLeft
	{
		get
		{
			return _tilesLeft;
		}
		set
		{
			if (value > tilesTotal)
			{
				return;
			}
			_tilesLeft = value;
			RefreshInterface("tilesLeft");
			CheckLevelCompleted();
		}
	}
	public int	 percentLevelCompleted 		= 10;
	public float cubeScale 					= 0.5f;
	public float cubeHeight 				= 0.02f;
	public int	 cubesWidth 				= 25;
	public int	 cubesHeight 				= 25;
	public float tileSpawnTimeFrom 			= 0.8f;
	public float tileSpawnTimeTo 			= 2f;
	public float giftChance 				= 5f;
	public List <GameObject> gifts 			= new List<GameObject>();
	public GameObject tileTouchedEffect;
	public bool tilesReceiveShadows;

	public List <GameObject> allTiles 		= new List<GameObject>();
	public 	GameObject teleportTile;
	public GameObject repairer;
	public	int			holeMinSizePercent 	= 10;
	public	int			holeMaxSizePercent 	= 40;
	public 	float 		teleportChance 		= 1f;
	public 	float 		repairerChance 		= 1f;
	public  AudioClip 	soundTouchTile; 
	public  AudioClip 	soundBreakTile;
	bool 	forceRepairer;
	int 	_tilesLeft;
	float	floorY;
	GameObject player;
	bool adviceGameFinishedDone;
	void Start()
	{
		player 	= GameObject.FindGameObjectWithTag ("Player");
		// Puts each tile's centre half a tile below the player's bottom, so the tile tops sit
		// level with the player's feet.
		floorY 	= player.transform.position.y - (player.transform.localScale.y / 2f) - (cubeHeight / 2f);
	}

	public void GenerateProceduralMap(LevelInfo lvl)
	{
		//every level has it's own map.
		cubesWidth = lvl.x;
		cubesHeight = lvl.z;
		allTiles.Clear();
		tilesPositions.Clear();
		adviceGameFinishedDone = false;
		// Blocks the player at once (delay 0). The call at the end of the method unblocks it after
		// tileSpawnTimeTo, the longest spawn time given to tiles.
		StartCoroutine(BlockUnblockPlayer(false, 0));
		tilesTotal = 0;
		GameObject tile = GameObject.CreatePrimitive (PrimitiveType.Cube);
		tile.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		tile.GetComponent<MeshRenderer>().receiveShadows = tilesReceiveShadows;
		tile.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		tile.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		tile.transform.localScale = new Vector3 (cubeScale, cubeHeight, cubeScale);
		Rigidbody tileRigidBody = tile.AddComponent<Rigidbody> ();
		tileRigidBody.useGravity = false;
		tileRigidBody.constraints = RigidbodyConstraints.FreezeAll;
		AudioSource tileAudio = tile.AddComponent<AudioSource> ();
		tileAudio.volume = 0.5f;
		tileAudio.playOnAwake = false;
		tileController controller = tile.AddComponent<tileController> ();
		controller.spawnTimeFrom = tileSpawnTimeFrom;
		controller.spawnTimeTo = tileSpawnTimeTo;
		controller.tileTouchedEffect = tileTouchedEffect;
		controller.soundBreak = soundBreakTile;
		controller.soundTouch = soundTouchTile;
		tile.tag = "tile";

		List <HoleInfo> holes = new List<HoleInfo>();

		// Integer division: a level 25 cells wide gives (25+10)/5 = 7. The +1 below is needed
		// because the int Random.Range excludes its upper bound.
		int maxHoles = lvl.x > 5 && lvl.z > 5 ? (lvl.x+10)/5 : 0;
		int holesAmount = Random.Range (0, maxHoles+1);
		if (PlayerPrefs.GetInt ("LVL") < 3) {
			holesAmount = 0;
		}
		for (int h = 0; h < holesAmount; h++) {
			int width = Random.Range (Core.PercentOf (holeMinSizePercent, lvl.x), Core.PercentOf (holeMaxSizePercent, lvl.x));
			int height = Random.Range (Core.PercentOf (holeMinSizePercent, lvl.z), Core.PercentOf (holeMaxSizePercent, lvl.z));
			// Holes start at index 2 or later. Their bounds are tested inclusively below, so each
			// hole covers width+1 by height+1 cells.
			int xFrom = Random.Range (2, lvl.x - width);
			int zFrom = Random.Range (2, lvl.z - height);
			holes.Add (new HoleInfo () {
				width = width,
				height = height,
				xFrom = xFrom,
				xTo = xFrom + width,
				zFrom = zFrom,
				zTo = zFrom + height
			});
		}
		forceRepairer = PlayerPrefs.GetInt ("LVL") == 2;
		for (int zPos = 0; zPos < cubesHeight; zPos++) {
			for (int xPos = 0; xPos < cubesWidth; xPos++) {
				if (!holes.Exists (hl => xPos >= hl.xFrom && xPos <= hl.xTo && zPos >= hl.zFrom && zPos <= hl.zTo)) {
					Vector3 newPos = new Vector3 (xPos, floorY, zPos);
					bool macroTeleport = false;
					if (teleportTile != null && teleportChance > 0) {
						// Random.Range(0,1000) returns 0..999. A teleportChance of 1 makes this
						// true for 0..10, that is 11 in 1000 cells.
						macroTeleport = (teleportChance * 10f) >= Random.Range (0, 1000);
					}
					// When forceRepairer is set, exactly one repairer is placed on the far corner
					// cell instead of random ones, provided that cell is not in a hole.
					if (forceRepairer) {
						// Is only reached for cells outside holes, so a hole over the far corner
						// leaves the level without a repairer.
						if (zPos == cubesHeight - 1 && xPos == cubesWidth - 1) {
							Instantiate (repairer, new Vector3 (newPos.x, newPos.y + (repairer.transform.localScale.y / 2f), newPos.z), repairer.transform.rotation);
						}
					} else if (PlayerPrefs.GetInt ("LVL") != 1) {
						bool repairerBool = false;
						if (repairer != null && repairerChance > 0) {
							repairerBool = (repairerChance * 10f) >= Random.Range (0, 1000);
						}
						if (repairerBool) {
							Instantiate (repairer, new Vector3 (newPos.x, newPos.y + (repairer.transform.localScale.y / 2f), newPos.z), repairer.transform.rotation);
						}
					}
					if (!tilesPositions.Exists (tp => tp.x == newPos.x && tp.z == newPos.z)) {
						tilesPositions.Add (new TilePos () {
							x = newPos.x,
							z = newPos.z,
							teleportTile = macroTeleport
						});
					}
					// Teleports are stored in allTiles but not counted in tilesTotal, so they play
					// no part in the completion percentage.
					if (macroTeleport) {
						GameObject teleport = Instantiate (teleportTile, newPos, teleportTile.transform.rotation);
						teleport.name = zPos + "_" + xPos + "_teleport";
						allTiles.Add (teleport);
					} else {
						GiftGeneration (newPos);
						GameObject newTile = Instantiate (tile, newPos, Quaternion.identity);
						newTile.GetComponent<tileController> ().AssignQuality (lvl.touches-1);
						newTile.GetComponent<tileController> ().pointsValue = lvl.touches;
						newTile.name = zPos + "_" + xPos;
						tilesTotal++;
						allTiles.Add (newTile);
					}
				}
			}
		}
		// After drawed all map, lest see areas not filled yet.
		int totalTilesMap = (cubesHeight * cubesWidth) - tilesPositions.Count;
		int maxLoops = 500;
		int tzPos = cubesWidth;
		int txPos = cubesHeight;
		string direction = "vertical";
		int drawPos = cubesWidth;
		// Passes alternate between two directions. One fills a new row at z=txPos from x=0, the
		// other a new column at x=tzPos from z=0, and each pass is one cell longer. For a 10x10
		// map with 12 hole cells, the row z=10 adds 10 tiles, then the column x=10 adds z=0..1 and
		// the loop stops.
		while (totalTilesMap > 0 && maxLoops > 0) {
			for (int i = 0; i < drawPos; i++) {
				Vector3 newPos = new Vector3 (i, floorY, txPos);
				if (direction == "horizontal") {
					newPos = new Vector3 (tzPos, floorY, i);
				}
				if (tilesPositions.Exists (tp => tp.x == newPos.x && tp.z == newPos.z)) {
					continue;
				}
				GiftGeneration(newPos);
				tilesPositions.Add (new TilePos () {
					x = newPos.x,
					z = newPos.z
				});
				// here we make cube tile
				GameObject newTile = Instantiate (tile, newPos, Quaternion.identity);
				newTile.GetComponent<tileController> ().AssignQuality (lvl.touches-1);
				newTile.GetComponent<tileController> ().pointsValue = lvl.touches;
				newTile.name = direction + "_" + newPos.z + "_" + newPos.x;
				tilesTotal++;
				allTiles.Add (newTile);
				totalTilesMap--;
				if (totalTilesMap <= 0) {
					break;
				}

			}
			maxLoops--;
			if (direction == "vertical") {
				txPos++;
			}
			if (direction == "horizontal") {
				tzPos++;
			}
			// Is evaluated before the direction flips, so the next pass is as long as the index
			// just advanced.
			drawPos = direction == "vertical" ? txPos : tzPos;
			direction = direction == "vertical" ? "horizontal" : "vertical";
		}
		// The template cube sits in the scene only to be cloned, so it is removed once all copies
		// exist.
		Destroy(tile);
		// Goes through the setter, which updates the interface and runs the completion check.
		tilesLeft = tilesTotal;
		StartCoroutine(BlockUnblockPlayer(true, tileSpawnTimeTo));
	}
	IEnumerator BlockUnblockPlayer(bool playerCanMove, float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		player.GetComponent<playerController>().EnableDisableColliders(playerCanMove);
		player.GetComponent<playerController>().playerCanMove = playerCanMove;
	}
	void RefreshInterface(string propertyChanged)
	{
		GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().UpdateProgress(tilesLeft,tilesTotal);
	}
	void GiftGeneration(Vector3 pos)
	{
		// Gifts are placed at ground height 0, not at floorY. The chance works like the teleport
		// test: a giftChance of 5 allows rolls 0..50, that is 51 in 1000.
		pos.y = 0;
		if((Random.Range(0,1000) <= (giftChance*10f)) && gifts.Count > 0)
		{
			Instantiate(gifts[Random.Range(0, gifts.Count)], pos, Quaternion.identity);
		}
	}
	void CheckLevelCompleted()
	{
		// The panel is shown only once per map, until GenerateProceduralMap clears the flag.
		if(adviceGameFinishedDone)
		{
			return;
		}

		// The float cast avoids integer division. With 200 tiles and percentLevelCompleted 10, the
		// level completes when tilesLeft reaches 20.
		if(((float)tilesLeft / tilesTotal) * 100 <=percentLevelCompleted)
		{
			//done
			adviceGameFinishedDone = true;
			GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>().ShowPanelLevelCompleted();
		}

	}
}

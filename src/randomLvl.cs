/*
 * Builds a dungeon level on a 31 by 31 grid of tileInfo records, then instantiates floor, door and
 * wall prefabs for it from the current level's template. Start chooses one of three paths from
 * PlayerPrefs: a fixed tutorial block for level 0, a restore from saved flat arrays when
 * continuing, or buildWorld. buildWorld places random rooms with entrances, carves corridors
 * between odd grid cells, trims dead ends, walls the corridors, and retries until a flood fill
 * from the player reaches every room and corridor tile. The grid, the room list and the save
 * arrays are public static fields, and drawMap both draws the grid and, unless restoring, saves it
 * through PlayerPrefsX.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Per-level content set; drawMap reads floor tile resource names, walls and doors from the entry
/// at setupLvl.levelTemplates[currentLevel].
/// </summary>
[Serializable]
public class levelTemplate
{
    //Monsters
    public GameObject[] minions;
    public GameObject[] miniBosses;
    public GameObject Boss;

    //Walls and Floor
    public string[] standardFloorTilesRes;
    /// <summary>
    /// When empty, every floor uses the standard list; otherwise about one floor tile in 25 takes a
    /// name from here.
    /// </summary>
    public string[] decorativeFloorTilesRes;
    /// <summary>
    /// Prefab references instantiated directly, not through Resources, one per plain perimeter
    /// tile.
    /// </summary>
    public GameObject[] walls;
    /// <summary>
    /// Prefabs for entrance tiles that are also perimeter tiles.
    /// </summary>
    public GameObject[] doors;
    public GameObject[] decorations;

    //Envirmental Traps
    public trap[] enviromentTraps;
    public GameObject[] trapDecorations;
    public int[] chestTrapSkills;
}

/// <summary>
/// MonoBehaviour that generates, restores, draws and saves the level grid; it expects a setupLvl
/// component on the same GameObject.
/// </summary>
[Serializable]
public class randomLvl : MonoBehaviour
{
    public TextMesh debugText;
    /// <summary>
    /// When true, drawMap allocates the flat save arrays and writes them to PlayerPrefsX; Start
    /// clears it before rebuildContinueWorld, which nulls some of those arrays before calling
    /// drawMap.
    /// </summary>
    private bool doMapSave = true;

    //restore / save state information
    [NonSerialized]
    public static bool[] isRoom;
    [NonSerialized]
    public static int[] roomID;
    [NonSerialized]
    public static int[] corridorID;
    [NonSerialized]
    public static bool[] isCorridor;
    [NonSerialized]
    public static bool[] isPerimeter;
    [NonSerialized]
    public static bool[] isEnterance;
    [NonSerialized]
    public static bool[] isRevealed;
    [NonSerialized]
    public static bool[] hasAI;
    [NonSerialized]
    public static bool[] isOccupied;
    [NonSerialized]
    public static int[] tokenObj;
    [NonSerialized]
    public static Quaternion[] npcObj;
    /// <summary>
    /// The level grid, indexed [x, y]; grid x becomes world x and grid y becomes world z when tiles
    /// are instantiated.
    /// </summary>
    [NonSerialized]
    public static tileInfo[,] map;
    /// <summary>
    /// Room interiors and corridor nodes start on odd coordinates, and room walls sit on even ones,
    /// so the odd size 31 leaves rows and columns 0 and 30 for the outermost walls.
    /// </summary>
    [NonSerialized]
    public static int maxWidth = 31;
    [NonSerialized]
    public static int maxHeight = 31;
    /// <summary>
    /// Start halves these to 1 and 3 by integer division; createRoom uses them as half-sizes in n *
    /// 2 + 1.
    /// </summary>
    private int minRoomSize = 3;
    private int maxRoomSize = 7;
    [NonSerialized]
    public static roomInfo[] rooms;
    [NonSerialized]
    public static int portalRoom = -1;
    [NonSerialized]
    public static int roomId = 1;
    [NonSerialized]
    public static int maxRoomCount = 50;
    /// <summary>
    /// Value written into CorridorID of carved tiles; createCorridor advances it as its recursive
    /// calls return.
    /// </summary>
    private int corridorId = 1;
    public GameObject tileGroup;
    public GameObject wallGroup;
    public GameObject extrasGroup;
    public GameObject doorGroup;
    [NonSerialized]
    public static GameObject aiCardHolder;
    public GameObject aiCardAnchor;
    [NonSerialized]
    public static int aiCardCount = 0;
    private setupLvl setupScript;
    private bool isbuildTutorial = true;
    [NonSerialized]
    public static GameObject sPlaceParticles;
    public GameObject placeParticles;
    /// <summary>
    /// Plain int copies of each room's rectangle, kept beside rooms so PlayerPrefsX can save them
    /// as int arrays and rebuildContinueWorld can rebuild rooms from them.
    /// </summary>
    private int[] roomsX;
    private int[] roomsY;
    private int[] roomsWidth;
    private int[] roomsHeight;

    /// <summary>
    /// Frees assets no longer referenced and forces a garbage collection before Start builds the
    /// level.
    /// </summary>
    public void Awake()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    // Use this for initialization
    public void Start()
    {
        sPlaceParticles = placeParticles;
        // Integer halving turns 3 and 7 into 1 and 3; createRoom depends on these halved values.
        minRoomSize /= 2;
        maxRoomSize /= 2;
        roomId = 1;
        // Fresh grid of empty tiles; every later step reads and writes these entries in place.
        map = new tileInfo[maxWidth, maxHeight];
        for (int i = 0; i < maxWidth; i++)
        {
            for (int j = 0; j < maxHeight; j++)
            {
                map[i, j] = new tileInfo();
            } //end of column loop
        } //end of row loop
        //setup the room stacks
        rooms = new roomInfo[maxRoomCount];
        for (int i = 0; i < maxRoomCount; i++)
        {
            rooms[i] = new roomInfo();
        }
        roomsX = new int[maxRoomCount];
        roomsY = new int[maxRoomCount];
        roomsWidth = new int[maxRoomCount];
        roomsHeight = new int[maxRoomCount];

        tokenObj = new int[maxWidth * maxHeight];
        npcObj  = new Quaternion[100];
        // setupLvl supplies the level number, the level templates and the setupWorld or
        // reSetupWorld step that runs once the map is drawn.
        setupScript = this.GetComponent(typeof(setupLvl)) as setupLvl;
        aiCardHolder = aiCardAnchor;
        //if overriding Level restart
        if (!setupScript.currentLevelOverride)
        {
            //if there is a current level stored, load it
            if (PlayerPrefs.HasKey("currentLevel"))
            {
                // A stored level replaces the inspector value unless currentLevelOverride is set;
                // with the override, the inspector value is written back as the stored level
                // instead.
                setupScript.currentLevel = PlayerPrefs.GetInt("currentLevel");
            }
            else
            {
                PlayerPrefs.SetInt("currentLevel", setupScript.currentLevel);
            }
        }
        else
        {
            PlayerPrefs.SetInt("currentLevel", setupScript.currentLevel);
        }
        // Level 0 always builds the tutorial, whatever else is saved.
        if (setupScript.currentLevel == 0)
        {
            setupScript.doTutorial = true;
            buildTutorial();
        }
        else
        {
            setupScript.doTutorial = false;
            // A saved map is restored only when the continue key exists, the credits key does not,
            // and the map arrays were saved, which the isRoom key shows; every other case builds a
            // new random world.
            if (PlayerPrefs.HasKey("continueGame") && !PlayerPrefs.HasKey("isCredits"))
            {
                if (!PlayerPrefs.HasKey("isRoom"))
                {
                    buildWorld();
                }
                else
                {
                    print("Continue Saved Game!");
                    // Must be cleared before the restore, because rebuildContinueWorld releases
                    // several save arrays and then calls drawMap.
                    doMapSave = false;
                    rebuildContinueWorld();
                }
            }
            else
            {
                //no continue
                print("Start New Level");
                buildWorld();

            }
        }
    }

    /// <summary>
    /// Marks a fixed 5 by 15 block as room 1, with walls on column 0, row 0 and column 4, sets a
    /// few extra tiles in rows 15 and 16, draws it and puts the player at (2, 5). No flood test
    /// runs here, and because drawMap skips its random rotation on level 0, tutorial floors and
    /// walls keep their prefab rotation.
    /// </summary>
    public void buildTutorial()
    {
        int width = 5;
        int height = 15;
        for (int n = 0; n < width; n++)
        {
            for (int j = 0; j < height; j++)
            {
                map[n, j].isRoom = true;
                map[n, j].RoomID = 1;
                // The bottom row, j = 14, is not tested here, so it stays room floor.
                if (n == 0 || j == 0 || n == width - 1)
                {
                    map[n, j].isPerimeter = true;
                    map[n, j].isRoom = false;
                }
                // These writes use fixed coordinates that do not depend on n or j, so every
                // iteration repeats the same result.
                map[2, height].isRoom = true;
                map[2, height].RoomID = 1;
                map[1, height].isPerimeter = true;
                map[1, height].RoomID = 1;
                map[3, height].isPerimeter = true;
                map[4, height].RoomID = 1;
                map[2, height + 1].isPerimeter = true;
                map[2, height + 1].RoomID = 1;
                map[1, height + 1].isOccupied = true;
                map[2, height + 1].RoomID = 1;
                map[3, height + 1].isOccupied = true;
                map[2, height + 1].RoomID = 1;
            }
        }
        drawMap();
        // Grid coordinates; (2, 5) lies inside the block's floor.
        playerScript.playerPos = new Vector2(2, 5);
        // Called only after drawMap has created the tile objects.
        setupScript.setupWorld();
    }

    /// <summary>
    /// Restores the grid from the flat arrays that drawMap saved, rebuilds the room list from the
    /// saved rectangles, then draws and calls setupLvl.reSetupWorld. The tile arrays must hold
    /// maxWidth * maxHeight entries and the room arrays maxRoomCount entries, the sizes drawMap and
    /// Start use when saving.
    /// </summary>
    public void rebuildContinueWorld()
    {
        isRoom = PlayerPrefsX.GetBoolArray("isRoom");
        roomID = PlayerPrefsX.GetIntArray("roomID");
        corridorID = PlayerPrefsX.GetIntArray("corridorID");
        isCorridor = PlayerPrefsX.GetBoolArray("isCorridor");
        isPerimeter = PlayerPrefsX.GetBoolArray("isPerimeter");
        isEnterance = PlayerPrefsX.GetBoolArray("isEnterance");
        isRevealed = PlayerPrefsX.GetBoolArray("isRevealed");
        hasAI = PlayerPrefsX.GetBoolArray("hasAI");
        isOccupied = PlayerPrefsX.GetBoolArray("isOccupied");
        // Falls back to (0, 0) when no position was saved.
        playerScript.playerPos = PlayerPrefsX.GetVector2("playerPos", new Vector2(0, 0));
        for (int i = 0; i < maxWidth; i++)
        {
            for (int j = 0; j < maxHeight; j++)
            {
                map[i, j].isRoom = isRoom[j * maxWidth + i];
                map[i, j].RoomID = roomID[j * maxWidth + i];
                // Raises the roomId counter to one past the highest room ID found, as a fresh build
                // leaves it.
                if (map[i, j].RoomID >= roomId)
                {
                    roomId = map[i, j].RoomID + 1;
                }
                map[i, j].CorridorID = corridorID[j * maxWidth + i];
                map[i, j].isCorridor = isCorridor[j * maxWidth + i];
                map[i, j].isPerimeter = isPerimeter[j * maxWidth + i];
                map[i, j].isEnterance = isEnterance[j * maxWidth + i];
                map[i, j].isRevealed = isRevealed[j * maxWidth + i];
                map[i, j].hasAI = hasAI[j * maxWidth + i];
                map[i, j].isOccupied = isOccupied[j * maxWidth + i];
                // Saved CorridorID values below -2 act as a flag: they set doneDestroyLevel on
                // this object's playerScript and turn off the tile's entrance, so drawMap draws
                // the tile by its other flags and places no door.
                if (map[i, j].CorridorID < -2)
                {
                    (this.GetComponent(typeof(playerScript)) as playerScript).doneDestroyLevel = true;
                    map[i, j].isEnterance = false;
                }
            }
        }
        this.roomsX = PlayerPrefsX.GetIntArray("roomsX");
        this.roomsY = PlayerPrefsX.GetIntArray("roomsY");
        this.roomsWidth = PlayerPrefsX.GetIntArray("roomsWidth");
        this.roomsHeight = PlayerPrefsX.GetIntArray("roomsHeight");
        // Each room is recreated from its saved rectangle rather than reused.
        for (int i = 0; i < maxRoomCount; i++)
        {
            rooms[i] = new roomInfo();
            rooms[i].setRoom(this.roomsX[i], this.roomsY[i], this.roomsWidth[i], this.roomsHeight[i]);           
        }
        // Only these arrays are released; the other flag arrays stay loaded. drawMap touches none
        // of them, because doMapSave is false on this path.
        isRoom = null;
        roomID = null;
        isCorridor = null;
        this.roomsX = null;
        this.roomsY = null;
        this.roomsWidth = null;
        this.roomsHeight = null;
        drawMap();
        setupScript.reSetupWorld();
    }

    /// <summary>
    /// Generation loop: place rooms, carve corridors, trim dead ends, add corridor walls, then
    /// accept the grid only if testFlood reaches every room and corridor tile from the player. On
    /// failure it resets every tile, the room data and both ID counters and starts over, with no
    /// limit on the number of attempts.
    /// </summary>
    public void buildWorld()
    {
        bool buildDone = false;
        while (!buildDone)
        {
            for (int i = 0; i < maxWidth; i++)
            {
                for (int j = 0; j < maxHeight; j++)
                {
                    // Rooms start only on odd cells. Example: a 5 by 7 room at (3, 5) fills x 3 to
                    // 7 and y 5 to 11, with its wall ring at x 2 and 8 and at y 4 and 12.
                    if ((roomId < maxRoomCount - 1) && (i % 2 == 1) && (j % 2 == 1) && !map[i, j].isRoom)
                    {
                        if (createRoom(i, j))
                        {
                            roomId++;
                        }
                    }
                }
            }
            //create a corridor
            for (int i = 0; i < maxWidth; i++)
            {
                for (int j = 0; j < maxHeight; j++)
                {
                    // Every odd cell still outside rooms and corridors starts a new walk; cells
                    // reached by an earlier walk are skipped, so later walks fill the gaps left
                    // between rooms and earlier paths.
                    if ((i % 2 == 1) && (j % 2 == 1) && (!map[i, j].isRoom) && (!map[i, j].isCorridor))
                    {
                        createCorridor(i, j, 0);
                    }
                }
            }
            // Trimming runs before walls are added, so only corridors that survive get walls.
            trimCorridors();
            placeCorridorWalls();
            // Draws and hands over to setupLvl only for an accepted grid.
            if (testFlood())
            {
                drawMap();
                setupScript.setupWorld();
                buildDone = true;
            }
            else
            {
                roomId = 1;
                corridorId = 1;
                for (int i = 0; i < maxWidth; i++)
                {
                    for (int j = 0; j < maxHeight; j++)
                    {
                        // Fresh tiles also clear isFlooded, which testFlood needs on the next
                        // attempt.
                        map[i, j] = new tileInfo();
                    } //end of column loop
                } //end of row loop
                //setup the room stacks
                for (int i = 0; i < maxRoomCount; i++)
                {
                    rooms[i] = new roomInfo();
                    // Zeroed so the next attempt's saves in createRoom carry no rectangles from
                    // the failed one.
                    roomsX[i] = roomsY[i] = roomsWidth[i] = roomsHeight[i] = 0;
                }
                print("Bad World");
            }
        }
    }

    /// <summary>
    /// Flood fill from the player's tile over eight-connected room, corridor and entrance tiles,
    /// done by full grid scans until a scan floods nothing new; it then returns false at the first
    /// room or corridor tile left unflooded. Entrances carry the fill between rooms and corridors
    /// but need not be reached, and walls never flood. isFlooded is not reset here, so each call
    /// needs a fresh grid.
    /// </summary>
    public bool testFlood()
    {
        bool floodSelect = true;
        //start at the player position and select them as flooded, for easier implementaion
        //move out by 1 square checking and copying from each, skip already flooded space
        //repeat until all space is flooded
        //then check all for not flooded space
        //fill non flooded space, walls are tested as are used to determine if they should be considered flooded
        Vector2 playerPosition = playerScript.playerPos;
        // A scan can use tiles flooded earlier in the same scan, so the fill spreads further per
        // pass toward larger x and y; the loop ends because flags only ever turn on.
        while (floodSelect)
        {
            floodSelect = false;
            for (int x = 0; x < maxWidth; x++)
            {
                for (int y = 0; y < maxHeight; y++)
                {
                    if (!map[x, y].isFlooded)
                    {
                        // The player's tile floods even when it is not floor, and seeds the fill.
                        if ((x == Mathf.RoundToInt(playerPosition.x)) && (y == Mathf.RoundToInt(playerPosition.y)))
                        {
                            map[x, y].isFlooded = true;
                            floodSelect = true;
                        }
                        else
                        {
                            // A tile floods when any of its eight neighbours is flooded and it is
                            // room, corridor or entrance; diagonals count, so the fill can pass
                            // corners.
                            if (x > 0)
                            {
                                //left of 
                                if (y > 0)
                                {
                                    //up of
                                    if (map[x - 1, y - 1].isFlooded)
                                    {
                                        if ((map[x, y].isRoom) ||
                                            (map[x, y].isCorridor) ||
                                            (map[x, y].isEnterance))
                                        {
                                            map[x, y].isFlooded = true;
                                            floodSelect = true;
                                        }
                                    }
                                }
                                if (map[x - 1, y].isFlooded)
                                {
                                    if ((map[x, y].isRoom) ||
                                        (map[x, y].isCorridor) ||
                                        (map[x, y].isEnterance))
                                    {
                                        map[x, y].isFlooded = true;
                                        floodSelect = true;
                                    }
                                }
                                if (y < (maxHeight - 1))
                                {
                                    //down of
                                    if (map[x - 1, y + 1].isFlooded)
                                    {
                                        if ((map[x, y].isRoom) ||
                                            (map[x, y].isCorridor) ||
                                            (map[x, y].isEnterance))
                                        {
                                            map[x, y].isFlooded = true;
                                            floodSelect = true;
                                        }
                                    }
                                }
                            }
                            if (x < (maxWidth - 1))
                            {
                                //right of 
                                if (y > 0)
                                {
                                    //up of
                                    if (map[x + 1, y - 1].isFlooded)
                                    {
                                        if ((map[x, y].isRoom) ||
                                            (map[x, y].isCorridor) ||
                                            (map[x, y].isEnterance))
                                        {
                                            map[x, y].isFlooded = true;
                                            floodSelect = true;
                                        }
                                    }
                                }
                                if (map[x + 1, y].isFlooded)
                                {
                                    if ((map[x, y].isRoom) ||
                                        (map[x, y].isCorridor) ||
                                        (map[x, y].isEnterance))
                                    {
                                        map[x, y].isFlooded = true;
                                        floodSelect = true;
                                    }
                                }
                                if (y < (maxHeight - 1))
                                {
                                    //down of
                                    if (map[x + 1, y + 1].isFlooded)
                                    {
                                        if ((map[x, y].isRoom) ||
                                            (map[x, y].isCorridor) ||
                                            (map[x, y].isEnterance))
                                        {
                                            map[x, y].isFlooded = true;
                                            floodSelect = true;
                                        }
                                    }
                                }
                            }
                            if (y > 0)
                            {
                                //up of
                                if (map[x, y - 1].isFlooded)
                                {
                                    if ((map[x, y].isRoom) ||
                                        (map[x, y].isCorridor) ||
                                        (map[x, y].isEnterance))
                                    {
                                        map[x, y].isFlooded = true;
                                        floodSelect = true;
                                    }
                                }
                            }
                            if (y < (maxHeight - 1))
                            {
                                //down of
                                if (map[x, y + 1].isFlooded)
                                {
                                    if ((map[x, y].isRoom) ||
                                        (map[x, y].isCorridor) ||
                                        (map[x, y].isEnterance))
                                    {
                                        map[x, y].isFlooded = true;
                                        floodSelect = true;
                                    }
                                }
                            }
                        } // end of space selection
                    } // end of space not flooded if test
                } // end of column loop
            } // end of row loop
        } //end of flood select if


        floodSelect = true;
        // Example: a room whose entrances were all removed by trimCorridors stays unflooded, so
        // this check fails and buildWorld rebuilds.
        for (int x = 0; x < maxWidth; x++)
        {
            for (int y = 0; y < maxHeight; y++)
            {
                if (map[x, y].isRoom || map[x, y].isCorridor)
                {
                    if (!map[x, y].isFlooded)
                    {
                        floodSelect = false;
                        return floodSelect;
                    }
                }
            } // end of column loop
        } // end of row loop
        return floodSelect;
    }

    /// <summary>
    /// Places a randomly sized room at (x, y); see the four-argument overload.
    /// </summary>
    public bool createRoom(int x, int y)
    {
        return createRoom(x, y, 0, 0);
    }

    /// <summary>
    /// Tries to put a room with its top-left interior tile at (x, y), returning true only on
    /// success, and the caller then advances roomId, the ID this room takes. Half the calls fail at
    /// once on a coin flip. Width is Random.Range(1, 4) * 2 + 1, giving 3, 5 or 7; height is
    /// Random.Range(3, 4) * 2 + 1, always 7 with the halved sizes. The room must keep width + x and
    /// height + y below the grid size, so its far wall stays on the grid, and none of its interior
    /// may already be room.
    /// </summary>
    public bool createRoom(int x, int y, int setWidth, int setHeight)
    {
        if (Random.Range(0, 2) == 0)
        {
            return false;
        }
        int width = Random.Range(minRoomSize, maxRoomSize + 1) * 2 + 1;
        int height = Random.Range(minRoomSize + 2, maxRoomSize + 1) * 2 + 1;
        if ((width + x) < maxWidth && (height + y) < maxHeight)
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Only room interiors block placement, so wall rings of neighbouring rooms can
                    // share tiles.
                    if (map[i + x, j + y].isRoom)
                    {
                        return false;
                    }
                }
            }
            // Stored at roomId - 1 and mirrored in the plain arrays for saving.
            rooms[roomId - 1].setRoom(x, y, width, height);
            roomsX[roomId - 1] = x;
            roomsY[roomId - 1] = y;
            roomsWidth[roomId - 1] = width;
            roomsHeight[roomId - 1] = height;
            // Entrance flags land on tiles the loop below marks as perimeter, and drawMap draws
            // such a tile as a door.
            placeEnterance(x, y, width, height);
            // Runs one tile past each side: the outer ring becomes perimeter and the rest becomes
            // this room's floor.
            for (int i = -1; i < width + 1; i++)
            {
                for (int j = -1; j < height + 1; j++)
                {
                    if ((i == -1) || (i == width) || (j == -1) || (j == height))
                    {
                        if (!map[i + x, j + y].isPerimeter)
                        {
                            //set perimiter tiles
                            map[i + x, j + y].isPerimeter = true;
                        }
                    }
                    else
                    {
                        map[i + x, j + y].isRoom = true;
                        map[i + x, j + y].RoomID = roomId;
                        // The first room placed in each attempt puts the player one tile in from
                        // its top-left corner; a room at (1, 1) gives (2, 2).
                        if ((roomId == 1) && (i == 1) && (j == 1))
                        {
                            playerScript.playerPos = new Vector2(i + x, j + y);
                            if (!PlayerPrefs.HasKey("isCredits"))
                            {
                                PlayerPrefsX.SetVector2("playerPos", playerScript.playerPos);
                            }
                        }
                    }
                }
            }
            // Rectangles are saved after every placed room unless the credits key exists.
            if (!PlayerPrefs.HasKey("isCredits"))
            {
                PlayerPrefsX.SetIntArray("roomsX", roomsX);
                PlayerPrefsX.SetIntArray("roomsY", roomsY);
                PlayerPrefsX.SetIntArray("roomsWidth", roomsWidth);
                PlayerPrefsX.SetIntArray("roomsHeight", roomsHeight);
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Makes 2 to 5 entrance picks on the room's wall ring, one at a time, never on the same side
    /// twice in a row, since lastside changes only when a pick succeeds. A side counts only if its
    /// wall line is not the grid's outer edge. Offsets along a side are even, so each entrance
    /// lines up with an odd interior row or column and with the odd corridor nodes outside. Picks
    /// can hit a tile already flagged, giving fewer distinct entrances.
    /// </summary>
    public void placeEnterance(int x, int y, int width, int height)
    {
        int doors = Random.Range(2, 6);
        int side = 0;
        int lastside = 0;
        int position = 0;
        while (doors > 0)
        {
            side = Random.Range(1, 5);
            if ((side == 1) && (side != lastside))
            {
                if (((y - 1) > 0))
                {
                    // width / 2 truncates, so width 3 gives offset 0 only, width 5 gives 0 or 2,
                    // and width 7 gives 0, 2 or 4.
                    position = Random.Range(0, width / 2);
                    position = position * 2;
                    map[x + position, y - 1].isEnterance = true;
                    lastside = side;
                    doors--;
                }
            }
            else if ((side == 2) && (side != lastside))
            {
                if (((y + height) < (maxHeight - 1)))
                {
                    position = Random.Range(0, width / 2);
                    position = position * 2;
                    map[x + position, y + height].isEnterance = true;
                    lastside = side;
                    doors--;
                }
            }
            else if ((side == 3) && (side != lastside))
            {
                if (((x - 1) > 0))
                {
                    position = Random.Range(0, height / 2);
                    position = position * 2;
                    map[x - 1, y + position].isEnterance = true;
                    lastside = side;
                    doors--;
                }
            }
            else if ((side == 4) && (side != lastside))
            {
                if (((x + width) < (maxWidth - 1)))
                {
                    position = Random.Range(0, height / 2);
                    position = position * 2;
                    map[x + width, y + position].isEnterance = true;
                    lastside = side;
                    doors--;
                }
            }
        }
    }

    /// <summary>
    /// Random walk that carves one corridor path over the odd-cell lattice, two tiles per step: the
    /// connector tile and the next odd node. Each call tries directions until one reaches an
    /// in-range node that is neither room nor corridor, marks both tiles and recurses from the new
    /// node. It stops after trying all four directions or once the guard count passes 20. It never
    /// branches, so a path ends at its first dead end.
    /// </summary>
    public void createCorridor(int x, int y, int lastDir)
    {
        // Only the first call marks its start node; each later call's node was marked by its
        // caller.
        if (lastDir == 0)
        {
            map[x, y].isCorridor = true;
            map[x, y].CorridorID = corridorId;
        }

        bool hasUp = false;
        bool hasRight = false;
        bool hasDown = false;
        bool hasLeft = false;
        int randDir = 0;
        bool canBuild = true;
        int newX = x;
        int newX2 = x;
        int newY = y;
        int newY2 = y;
        int gaurdTest = 0;
        while (canBuild)
        {
            //chance to follow a path one more time per turn
            if ((lastDir == 0) || (Random.Range(0, 100) < 5))
            {
                //unrestricted travel new corridor
                randDir = Random.Range(1, 5);
            }
            else
            {
                //restricted travel
                randDir = lastDir;
            }
            if (randDir == 1)
            {
                if (!hasUp)
                {
                    // Each direction is tried at most once per call; its flag is set even when the
                    // move is refused.
                    hasUp = true;
                    //check up
                    if (((y - 2) > 0))
                    {
                        if (!map[x, y - 2].isRoom && !map[x, y - 2].isCorridor)
                        {
                            //path up one more
                            newY--;
                            newY2 -= 2;
                            canBuild = false;
                        }
                    }
                }
            }
            else if (randDir == 2)
            {
                if (!hasRight)
                {
                    hasRight = true;
                    //check right
                    if (((x + 2) < (maxWidth - 1)))
                    {
                        if (!map[x + 2, y].isRoom && !map[x + 2, y].isCorridor)
                        {
                            //path right one more
                            newX++;
                            newX2 += 2;
                            canBuild = false;
                        }
                    }
                }
            }
            else if (randDir == 3)
            {
                if (!hasDown)
                {
                    hasDown = true;
                    //check down
                    if (((y + 2) < (maxHeight - 1)))
                    {
                        if (!map[x, y + 2].isRoom && !map[x, y + 2].isCorridor)
                        {
                            //path down one more
                            newY++;
                            newY2 += 2;
                            canBuild = false;
                        }
                    }
                }
            }
            else if (randDir == 4)
            {
                if (!hasLeft)
                {
                    hasLeft = true;
                    //check left
                    if (((x - 2) > 0))
                    {
                        if (!map[x - 2, y].isRoom && !map[x - 2, y].isCorridor)
                        {
                            //path left one more
                            newX--;
                            newX2 -= 2;
                            canBuild = false;
                        }
                    }
                }
            }
            // With all four directions tried, the walk ends at this node.
            if ((hasUp) && (hasRight) && (hasDown) && (hasLeft))
            {
                canBuild = false;
            }
            // Counts tries where no entrance touches the chosen node, which is the current node
            // while nothing has moved; this ends a walk stuck repeating a used heading after 21
            // such tries. A node beside an entrance adds nothing to the count.
            if ((!map[newX2 - 1, newY2].isEnterance) && (!map[newX2 + 1, newY2].isEnterance) &&
                (!map[newX2, newY2 - 1].isEnterance) && (!map[newX2, newY2 + 1].isEnterance))
                gaurdTest++;
            if (gaurdTest > 20)
            {
                //if no other meathod is able to be used no filth gets through
                canBuild = false;
            }
        }
        if ((x != newX) || (y != newY))
        {
            map[newX, newY].isCorridor = true;
            map[newX, newY].CorridorID = corridorId;
            map[newX2, newY2].isCorridor = true;
            map[newX2, newY2].CorridorID = corridorId;
            // Recursion is depth-first, so every tile of one walk gets the same corridorId; the
            // counter then rises once per step as the calls return, and a start node that cannot
            // move leaves it unchanged.
            createCorridor(newX2, newY2, randDir);
            corridorId++;
        }
    }

    /// <summary>
    /// Removes dead ends. A corridor tile is cleared when at most one of its four neighbours is a
    /// corridor or an entrance; a tile whose only such neighbour is to its left has three closed
    /// sides. An entrance with at most one room or corridor neighbour loses its flag, so an
    /// entrance with only its room behind it is no longer a door. Passes repeat while any corridor
    /// was cleared, since clearing one tile can leave its neighbour as a new dead end.
    /// </summary>
    public void trimCorridors()
    {
        int closedSides = 0;
        bool trim = false;
        // The outer rows and columns are skipped; no corridor lies on them, and the neighbour
        // reads at plus and minus one stay in range.
        for (int i = 1; i < (maxWidth - 1); i++)
        {
            for (int j = 1; j < (maxHeight - 1); j++)
            {
                closedSides = 0;
                if (map[i, j].isCorridor)
                {
                    //test corridor surrounding tiles, a corridor can have 1 adgacent corridor, else is trimmed
                    if ((!map[i - 1, j].isCorridor) && (!map[i - 1, j].isEnterance))
                    {
                        closedSides++;
                    }
                    if ((!map[i + 1, j].isCorridor) && (!map[i + 1, j].isEnterance))
                    {
                        closedSides++;
                    }
                    if ((!map[i, j - 1].isCorridor) && (!map[i, j - 1].isEnterance))
                    {
                        closedSides++;
                    }
                    if ((!map[i, j + 1].isCorridor) && (!map[i, j + 1].isEnterance))
                    {
                        closedSides++;
                    }
                    if (closedSides > 2)
                    {
                        map[i, j].clear();
                        trim = true;
                    }
                }
                else if (map[i, j].isEnterance)
                {
                    //test enterance surrounding tiles, a enterance can have 1 adgacent corridor/room, else is trimmed
                    if ((!map[i - 1, j].isCorridor) && (!map[i - 1, j].isRoom))
                    {
                        closedSides++;
                    }
                    if ((!map[i + 1, j].isCorridor) && (!map[i + 1, j].isRoom))
                    {
                        closedSides++;
                    }
                    if ((!map[i, j - 1].isCorridor) && (!map[i, j - 1].isRoom))
                    {
                        closedSides++;
                    }
                    if ((!map[i, j + 1].isCorridor) && (!map[i, j + 1].isRoom))
                    {
                        closedSides++;
                    }
                    if (closedSides > 2)
                    {
                        map[i, j].isEnterance = false;
                    }
                }
            }
        }
        // Only a cleared corridor starts another pass; entrance changes alone do not.
        if (trim)
        {
            //do another trim pass till everything is selected
            trimCorridors();
        }
    }

    /// <summary>
    /// Marks every non-corridor tile among the eight neighbours of each corridor tile as perimeter,
    /// which gives corridors walls at the corners too. Tiles already marked keep their flags.
    /// drawMap checks room and corridor before perimeter, so a floor tile with this flag still
    /// draws as floor.
    /// </summary>
    public void placeCorridorWalls()
    {
        for (int x = 1; x < (maxWidth - 1); x++)
        {
            for (int y = 1; y < (maxHeight - 1); y++)
            {
                if (map[x, y].isCorridor)
                {
                    //4 side test
                    if ((!map[x - 1, y].isCorridor) && (!map[x - 1, y].isPerimeter))
                    {
                        map[x - 1, y].isPerimeter = true;
                    }
                    if ((!map[x + 1, y].isCorridor) && (!map[x + 1, y].isPerimeter))
                    {
                        map[x + 1, y].isPerimeter = true;
                    }
                    if ((!map[x, y - 1].isCorridor) && (!map[x, y - 1].isPerimeter))
                    {
                        map[x, y - 1].isPerimeter = true;
                    }
                    if ((!map[x, y + 1].isCorridor) && (!map[x, y + 1].isPerimeter))
                    {
                        map[x, y + 1].isPerimeter = true;
                    }
                    //4 angle test
                    if ((!map[x - 1, y - 1].isCorridor) && (!map[x - 1, y - 1].isPerimeter))
                    {
                        map[x - 1, y - 1].isPerimeter = true;
                    }
                    if ((!map[x + 1, y - 1].isCorridor) && (!map[x + 1, y - 1].isPerimeter))
                    {
                        map[x + 1, y - 1].isPerimeter = true;
                    }
                    if ((!map[x - 1, y + 1].isCorridor) && (!map[x - 1, y + 1].isPerimeter))
                    {
                        map[x - 1, y + 1].isPerimeter = true;
                    }
                    if ((!map[x + 1, y + 1].isCorridor) && (!map[x + 1, y + 1].isPerimeter))
                    {
                        map[x + 1, y + 1].isPerimeter = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates one object per non-empty tile. With doMapSave on, it also copies every tile's
    /// flags into the flat arrays and writes them to PlayerPrefsX unless the credits key exists.
    /// Branch order sets the look: room or corridor gets floor; otherwise an entrance gets floor,
    /// plus a door if it is also perimeter; otherwise a perimeter tile gets a wall; any other tile
    /// gets nothing. Room 1's tiles, and entrances and walls touching it diagonally or straight,
    /// are revealed here.
    /// </summary>
    public void drawMap()
    {
        GameObject obj = null;
        GameObject perObj = null;
        int setY = 100;
        if (doMapSave)
        {
            isRoom = new bool[maxWidth * maxHeight];
            roomID = new int[maxWidth * maxHeight];
            corridorID = new int[maxWidth * maxHeight];
            isCorridor = new bool[maxWidth * maxHeight];
            isPerimeter = new bool[maxWidth * maxHeight];
            isEnterance = new bool[maxWidth * maxHeight];
            isRevealed = new bool[maxWidth * maxHeight];
            hasAI = new bool[maxWidth * maxHeight];
            isOccupied = new bool[maxWidth * maxHeight];
        }
        for (int x = 0; x < maxWidth; x++)
        {
            for (int y = 0; y < maxHeight; y++)
            {
                // Unrevealed tiles are instantiated 100 units up and revealed ones at height 0.
                setY = 100;
                if (map[x, y].isRevealed)
                {
                    setY = 0;
                }
                if (map[x, y].isRoom || map[x, y].isCorridor)
                {
                    if (map[x, y].RoomID == 1)
                    {
                        setY = 0;
                        map[x, y].isRevealed = true;
                    }
                    // Random.Range(0, 25) > 23 holds only for 24, so with decorative names present
                    // about one floor tile in 25 is decorative.
                    if ((setupScript.levelTemplates[setupScript.currentLevel].decorativeFloorTilesRes.Length > 0) && (Random.Range(0, 25) > 23))
                    {
                        obj = (GameObject)Resources.Load(setupScript.levelTemplates[setupScript.currentLevel].decorativeFloorTilesRes[Random.Range(0, setupScript.levelTemplates[setupScript.currentLevel].decorativeFloorTilesRes.Length)], typeof(GameObject));

                        obj = (GameObject)Instantiate(obj, new Vector3(x, setY, y), obj.transform.rotation);
                    }
                    else
                    {
                        obj = (GameObject)Resources.Load(setupScript.levelTemplates[setupScript.currentLevel].standardFloorTilesRes[Random.Range(0, setupScript.levelTemplates[setupScript.currentLevel].standardFloorTilesRes.Length)], typeof(GameObject));

                        obj = (GameObject)Instantiate(obj, new Vector3(x, setY, y), obj.transform.rotation);
                    }
                    map[x, y].tileObj = obj;
                    // Re-position objects if needed - they cloned with a new rotation 
                    if (setupScript.currentLevel > 0)
                    {
                        //floor
                        int pick = 90 * Random.Range(0, 3);
                        // Random.Range(0, 3) gives 0, 1 or 2, so the yaw is 0, 90 or 180 degrees,
                        // never 270; level 0 keeps the prefab rotation.
                        Vector3 angles = obj.transform.eulerAngles;
                        angles.y = pick;
                        obj.transform.eulerAngles = angles;
                    }
                    obj.transform.parent = tileGroup.transform;
                }
                else if (map[x, y].isEnterance)
                {
                    //if the enterance leading to a room draw room floor otherwise draw corridor floor
                    if (((x > 0) && (map[x - 1, y].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (map[x + 1, y].RoomID == 1)) ||
                        ((y > 0) && (map[x, y - 1].RoomID == 1)) ||
                        ((y < (maxHeight - 1)) && (map[x, y + 1].RoomID == 1)) ||
                        ((x > 0) && (y > 0) && (map[x - 1, y - 1].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (y < (maxHeight - 1)) && (map[x + 1, y + 1].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (y > 0) && (map[x + 1, y - 1].RoomID == 1)) ||
                        ((x > 0) && (y < (maxHeight - 1)) && (map[x - 1, y + 1].RoomID == 1)))
                    {
                        // An entrance next to any tile of room 1, diagonals included, is revealed
                        // along with the start room.
                        setY = 0;
                        map[x, y].isRevealed = true;
                    }
                    obj = (GameObject)Resources.Load(setupScript.levelTemplates[setupScript.currentLevel].standardFloorTilesRes[Random.Range(0, setupScript.levelTemplates[setupScript.currentLevel].standardFloorTilesRes.Length)], typeof(GameObject));

                    obj = (GameObject)Instantiate(obj, new Vector3(x, setY, y), obj.transform.rotation);
                    map[x, y].tileObj = obj;
                    // Re-position objects if needed - they cloned with a new rotation 
                    //floor
                    int pick = 90 * Random.Range(0, 3);
                    // Entrance floors are rotated on every level, level 0 included.
                    Vector3 angles = obj.transform.eulerAngles;
                    angles.y = pick;
                    obj.transform.eulerAngles = angles;
                    obj.transform.parent = tileGroup.transform;
                    //perimiter
                    if (map[x, y].isPerimeter)
                    {
                        // The door uses its floor's height and is stored in the tile's tokenObj
                        // rather than tileObj.
                        perObj = setupScript.levelTemplates[setupScript.currentLevel].doors[Random.Range(0, setupScript.levelTemplates[setupScript.currentLevel].doors.Length)];

                        perObj = (GameObject)Instantiate(perObj, new Vector3(x, setY, y), perObj.transform.rotation);
                        map[x, y].tokenObj = perObj;
                        // Re-position objects if needed - they cloned with a new rotation 
                        //walls
                        if (map[x, y - 1].isPerimeter)
                        {
                            // With a wall tile at y - 1 the door is turned to 90 degrees,
                            // otherwise it keeps its prefab rotation; entrances are never placed
                            // on row 0, so y - 1 stays in range.
                            pick = 90;
                            angles = perObj.transform.eulerAngles;
                            angles.y = pick;
                            perObj.transform.eulerAngles = angles;
                        }
                        perObj.transform.parent = doorGroup.transform;
                    }
                } 
                else if ((map[x, y].isPerimeter) && (!map[x, y].isEnterance))
                {
                    //if the perimiter leading to a room draw room wall otherwise draw corridor wall
                    if (((x > 0) && (map[x - 1, y].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (map[x + 1, y].RoomID == 1)) ||
                        ((y > 0) && (map[x, y - 1].RoomID == 1)) ||
                        ((y < (maxHeight - 1)) && (map[x, y + 1].RoomID == 1)) ||
                        ((x > 0) && (y > 0) && (map[x - 1, y - 1].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (y < (maxHeight - 1)) && (map[x + 1, y + 1].RoomID == 1)) ||
                        ((x < (maxWidth - 1)) && (y > 0) && (map[x + 1, y - 1].RoomID == 1)) ||
                        ((x > 0) && (y < (maxHeight - 1)) && (map[x - 1, y + 1].RoomID == 1)))
                    {
                        // Walls touching room 1 are revealed with it.
                        setY = 0;
                        map[x, y].isRevealed = true;
                    }
                    obj = setupScript.levelTemplates[setupScript.currentLevel].walls[Random.Range(0, setupScript.levelTemplates[setupScript.currentLevel].walls.Length)];
                    obj = (GameObject)Instantiate(obj, new Vector3(x, setY, y), obj.transform.rotation);
                    // Re-position objects if needed - they cloned with a new rotation 
                    //walls
                    if (setupScript.currentLevel > 0)
                    {
                        int pick = 90 * Random.Range(0, 3);
                        Vector3 angles = obj.transform.eulerAngles;
                        angles.y = pick;
                        obj.transform.eulerAngles = angles;
                    }
                    map[x, y].tileObj = obj;
                    obj.transform.parent = wallGroup.transform;
                }
                obj = null;
                // Flags are copied after drawing, so reveals made in this pass are saved too.
                if (doMapSave)
                {
                    isRoom[(y * maxWidth) + x] = map[x, y].isRoom;
                    roomID[(y * maxWidth) + x] = map[x, y].RoomID;
                    corridorID[(y * maxWidth) + x] = map[x, y].CorridorID;
                    isCorridor[(y * maxWidth) + x] = map[x, y].isCorridor;
                    isPerimeter[(y * maxWidth) + x] = map[x, y].isPerimeter;
                    isEnterance[(y * maxWidth) + x] = map[x, y].isEnterance;
                    isRevealed[(y * maxWidth) + x] = map[x, y].isRevealed;
                    hasAI[(y * maxWidth) + x] = map[x, y].hasAI;
                    isOccupied[(y * maxWidth) + x] = map[x, y].isOccupied;
                }
            }
        }
        //save map
        if (doMapSave)
        {
            // With the credits key present nothing is written, and the previous save stays as it
            // was.
            if (!PlayerPrefs.HasKey("isCredits"))
            {
                PlayerPrefsX.SetBoolArray("isRoom", isRoom);
                PlayerPrefsX.SetIntArray("roomID", roomID);
                PlayerPrefsX.SetIntArray("corridorID", corridorID);
                PlayerPrefsX.SetBoolArray("isCorridor", isCorridor);
                PlayerPrefsX.SetBoolArray("isPerimeter", isPerimeter);
                PlayerPrefsX.SetBoolArray("isEnterance", isEnterance);
                PlayerPrefsX.SetBoolArray("isRevealed", isRevealed);
                PlayerPrefsX.SetBoolArray("hasAI", hasAI);
                PlayerPrefsX.SetBoolArray("isOccupied", isOccupied);
            }
        }
    }
}

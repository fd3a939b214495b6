/*
 * One map cell: room and corridor membership, perimeter and reveal flags, the tile and token
 * objects on it, and A* pathfinding scores where f is g plus h.
 */
using UnityEngine;

[System.Serializable]
public class tileInfo
{
    public bool isRoom;
    public int RoomID;
    public int CorridorID;
    public bool isCorridor;
    public bool isPerimeter;
    public bool isEnterance;
    public bool isRevealed;
    public GameObject tileObj;
    public GameObject tokenObj;
    public trap trap;
    public aoe aoe;
    public bool isFlooded;
    public int lootCount;
    public bool hasAI;
    public bool isOccupied;
    public int h_heuristicValue;
    public int g_movementCost;
    public int f_totalCost;
    public Vector2 parentNode;

    public tileInfo()
    {
        lootCount = 1;
        parentNode = Vector2.zero;
    }

    /// <summary>
    /// Resets layout and occupancy flags only; isRevealed, objects, trap, aoe and lootCount
    /// survive.
    /// </summary>
    public virtual void clear()
    {
        isRoom = false;
        RoomID = 0;
        CorridorID = 0;
        isCorridor = false;
        isPerimeter = false;
        isEnterance = false;
        isFlooded = false;
        isOccupied = false;
        hasAI = false;
    }

    /// <summary>
    /// Resets pathfinding scores and parent without touching layout.
    /// </summary>
    public virtual void clearAI()
    {
        h_heuristicValue = 0;
        g_movementCost = 0;
        f_totalCost = 0;
        parentNode = Vector2.zero;
    }

    /// <summary>
    /// A* total: g 3 plus h 5 gives f 8; call after setting both.
    /// </summary>
    public virtual void CalculateFValue()
    {
        f_totalCost = g_movementCost + h_heuristicValue;
    }
}

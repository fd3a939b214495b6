/*
 * Turns one cell of randomLvl.map, found by rounding this object's x and z, into a burning trap
 * that advances one stage per doNext call. Start clears the cell's tile and token and installs a
 * trap. The seventh, eighth and ninth doNext calls swap the original tile for a charred tile, then
 * a burnt tile, then sink everything and destroy this object. All other calls only remove a token.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class endLevelScript : MonoBehaviour
{
    public GameObject originalTile;

    public GameObject chardedTile;

    public GameObject burntTile;

    /// <summary>
    /// Starts at -4, so the first six doNext calls (stages -3 to 2) only clear tokens and stage 3
    /// is reached on the seventh call.
    /// </summary>
    private int stage = -4;

    public virtual void Start()
    {
        // Grows the original tile from zero size with an elastic overshoot over one second.
        iTween.ScaleFrom(this.originalTile, new Hashtable
        {
            { "time", 1f },
            { "scale", new Vector3(0f, 0f, 0f) },
            { "easetype", "easeOutElastic" }
        });
        // Every map access rounds this object's x and z to a cell index, e.g. position (3.6, 0,
        // 2.2) reads map[4, 2].
        if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tileObj)
        {
            // Only perimeter tiles sink; the 1.5 s destroy cuts the 2.5 s move short either way.
            if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].isPerimeter)
            {
                iTween.MoveTo(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tileObj, new Hashtable
                {
                    { "time", 2.5f },
                    { "y", -5 },
                    { "easetype", "easeInSine" }
                });
            }
            UnityEngine.Object.Destroy(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tileObj, 1.5f);
            // The map reports no tile at once, although the object lingers until the delayed
            // destroy.
            randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tileObj = null;
        }
        if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj)
        {
            iTween.MoveTo(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj, new Hashtable
            {
                { "time", 2.5f },
                { "y", -5 },
                { "easetype", "easeInSine" }
            });
            UnityEngine.Object.Destroy(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj, 1.5f);
        }
        // A fresh trap replaces whatever the cell held: 5 direct damage, burning 2, expiration 10.
        randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].trap = new trap();
        randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].trap.directDamage = 5;
        randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].trap.conditionBurning = 2;
        randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].trap.expiration = 10;
    }

    public virtual int getStage()
    {
        return stage;
    }

    public virtual void doNext()
    {
        this.stage++;
        // Seventh call: the trap becomes lethal at 99 damage and the cell is flagged occupied.
        if (stage == 3)
        {
            randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].trap.directDamage = 99;
            randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].isOccupied = true;
            // Overwriting the field with the spawned instance makes stage 4 destroy this copy
            // rather than the prefab.
            this.chardedTile = (GameObject)UnityEngine.Object.Instantiate(this.chardedTile, new Vector3(this.transform.position.x, -0.02f, this.transform.position.z), this.chardedTile.transform.rotation);
            iTween.ScaleTo(this.originalTile, new Hashtable
            {
                { "time", 1f },
                { "scale", new Vector3(0f, 0f, 0f) },
                { "easetype", "easeInElastic" }
            });
            // Removes the tile that the map holds at the original tile's position while the
            // original tile shrinks over one second.
            UnityEngine.Object.Destroy(randomLvl.map[Mathf.RoundToInt(this.originalTile.transform.position.x), Mathf.RoundToInt(this.originalTile.transform.position.z)].tileObj);
            UnityEngine.Object.Destroy(this.originalTile, 1f);
            return;
        }
        if (stage == 4)
        {
            // Same overwrite as the charred tile, so stage 5 acts on this instance.
            this.burntTile = (GameObject)UnityEngine.Object.Instantiate(this.burntTile, new Vector3(this.transform.position.x, -0.02f, this.transform.position.z), this.burntTile.transform.rotation);
            UnityEngine.Object.Destroy(this.chardedTile);
            return;
        }
        if (stage == 5)
        {
            // Ninth call: the burnt tile sinks for one second and is destroyed as the move ends;
            // this object follows 0.1 s later.
            iTween.MoveTo(this.burntTile, new Hashtable
            {
                { "time", 1f },
                { "y", -10 },
                { "easetype", "easeInSine" }
            });
            if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj)
            {
                UnityEngine.Object.Destroy(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj, 0f);
            }
            UnityEngine.Object.Destroy(this.burntTile, 1f);
            UnityEngine.Object.Destroy(this.gameObject, 1.1f);
            return;
        }
        // Every stage except 3, 4 and 5 lands here: a token is destroyed after 1.5 s and sinks
        // first only on perimeter cells.
        if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj)
        {
            if (randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].isPerimeter)
            {
                iTween.MoveTo(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj, new Hashtable
                {
                    { "time", 2.5f },
                    { "y", -5 },
                    { "easetype", "easeInSine" }
                });
            }
            UnityEngine.Object.Destroy(randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj, 1.5f);
            // Nulling the reference stops later calls from scheduling the same token again.
            randomLvl.map[Mathf.RoundToInt(this.transform.position.x), Mathf.RoundToInt(this.transform.position.z)].tokenObj = null;
        }
    }
}

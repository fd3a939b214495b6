/*
 * Plain rectangle record: origin x, y and size width, height, assigned together by setRoom.
 */
using UnityEngine;

[System.Serializable]
public class roomInfo
{
    public int x;
    public int y;
    public int width;
    public int height;

    public roomInfo()
    {
    }

    public virtual void setRoom(int x2, int y2, int width2, int height2)
    {
        x = x2;
        y = y2;
        width = width2;
        height = height2;
    }
}

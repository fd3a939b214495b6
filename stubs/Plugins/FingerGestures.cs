// Stand-in for FingerGestures (the touch gesture plug-in): the static gesture events the scripts
// subscribe to. The host raises them from its typed commands (tap, drag, pinch, rotate, pan).
using UnityEngine;

public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);
public delegate void DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);
public delegate void RotationMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta);
public delegate void TwoFingerDragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
public delegate void TwoFingerDragEndEventHandler(Vector2 fingerPos);

public static class FingerGestures
{
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;
	public static event DragMoveEventHandler OnDragMove;
	public static event PinchMoveEventHandler OnPinchMove;
	public static event RotationMoveEventHandler OnRotationMove;
	public static event TwoFingerDragMoveEventHandler OnTwoFingerDragMove;
	public static event TwoFingerDragEndEventHandler OnTwoFingerDragEnd;

	// For the host: the events as a finger (index 0) or two fingers make them.
	public static void Tap(Vector2 pos) { if (OnFingerTap != null) OnFingerTap(0, pos); }
	/// <summary>
	/// Start and current position are the same point here, so a handler sees a drag that has not
	/// moved yet. FingerGestures reports the drag once the finger has moved, with startPos where it
	/// first touched.
	/// </summary>
	public static void DragBegin(Vector2 pos) { if (OnFingerDragBegin != null) OnFingerDragBegin(0, pos, pos); }
	public static void DragMove(Vector2 pos, Vector2 delta)
	{
		if (OnFingerDragMove != null) OnFingerDragMove(0, pos, delta);
		if (OnDragMove != null) OnDragMove(pos, delta);
	}
	public static void DragEnd(Vector2 pos) { if (OnFingerDragEnd != null) OnFingerDragEnd(0, pos); }
	public static void Pinch(Vector2 p1, Vector2 p2, float delta) { if (OnPinchMove != null) OnPinchMove(p1, p2, delta); }
	public static void Rotate(Vector2 p1, Vector2 p2, float delta) { if (OnRotationMove != null) OnRotationMove(p1, p2, delta); }
	public static void TwoFingerDragMove(Vector2 pos, Vector2 delta) { if (OnTwoFingerDragMove != null) OnTwoFingerDragMove(pos, delta); }
	public static void TwoFingerDragEnd(Vector2 pos) { if (OnTwoFingerDragEnd != null) OnTwoFingerDragEnd(pos); }
}

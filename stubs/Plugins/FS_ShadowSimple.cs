// Stand-in for FS_ShadowSimple (the blob shadow plug-in): plain state, no shadow is drawn.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour
{
	public bool isStatic;
}

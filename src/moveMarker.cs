/*
 * Coroutine that shows a one-based count on a text mesh or, for negative input, shrinks and
 * removes its object.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]


public class moveMarker : MonoBehaviour
{
	public TextMesh countText;
	
	public virtual IEnumerator setCount (int x)
	{
		// Input is zero-based: 2 shows 3; -1 gives 0 and takes the removal path.
		x = x + 1;
		if (x > 0)
		{
			countText.text = x.ToString();
		}
		if (x < 1)
		{
			yield return new WaitForSeconds(0.25f);
			iTween.ScaleTo(gameObject, Vector3.zero, 0.25f);
			yield return new WaitForSeconds(0.25f);
			 GameObject.Destroy(gameObject);
		}
	}

}

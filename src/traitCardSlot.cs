using UnityEngine;

[System.Serializable]

public class traitCardSlot : MonoBehaviour {
	
	public GameObject traitCardCorrect;
	public GameObject traitCardIncorrect;
	public string tagAccepted;
	bool isCorrectSlot;

	// Use this for initialization
	public virtual void Start () {
	}

	/// <summary>
	/// A collider whose tag matches tagAccepted moves the correct marker onto it and parents it
	/// there, so the marker follows the card while it stays in the slot. Any other tag only clears
	/// isCorrectSlot, and OnTriggerStay then shows the wrong marker.
	/// </summary>
	public virtual void OnTriggerEnter( Collider other ) {		//called when an object enters this object's trigger field
		if ( other.gameObject.tag == tagAccepted ) {
			isCorrectSlot = true;
			traitCardCorrect.transform.position = other.transform.position;
			traitCardCorrect.transform.parent = other.transform;
			// Scale is set after parenting, so the 4x size is relative to the entered object's own
			// scale.
			traitCardCorrect.transform.localScale = new Vector3( 4,4,4 );
			
			traitCardCorrect.SetActive( true );
			
			// The correct marker and the wrong marker are never shown together; a matching card
			// hides a wrong marker left from an earlier card.
			if ( traitCardIncorrect.activeSelf ) { traitCardIncorrect.SetActive( false ); }
		} else {
			isCorrectSlot = false;
		}
	}
	
	public virtual void OnTriggerStay( Collider other ) {		//called while an object stays in this object's trigger field
		// This shows the wrong marker only when neither marker is already visible. That keeps it
		// from being moved and re-parented on every frame the card stays.
		if ( ( !isCorrectSlot ) && ( !traitCardCorrect.activeSelf ) && ( !traitCardIncorrect.activeSelf ) ) {
			traitCardIncorrect.transform.position = other.transform.position;
			traitCardIncorrect.transform.parent = other.transform;
			traitCardIncorrect.transform.localScale = new Vector3( 4,4,4 );
			
			traitCardIncorrect.SetActive( true );
		}
	}
	
	public virtual void OnTriggerExit( Collider other ) {		//called when an object leaves this object's trigger field
		// The marker for the leaving card's own tag is hidden.
		if ( other.gameObject.tag == tagAccepted ) {
			if ( traitCardCorrect.activeSelf ) { traitCardCorrect.SetActive( false ); }
		} 
		if ( ( other.gameObject.tag != tagAccepted ) && ( traitCardIncorrect.activeSelf ) ) { traitCardIncorrect.SetActive( false ); }
	}
	
}

/*
 * Animates a floating text label that always faces the main camera. It pops from zero up to
 * popSize, settles to its final size, then rises one unit while fading out, and destroys itself.
 * setText supplies the text, color and scale. Start records the starting height, so the object's
 * position must be set before it runs.
 */
using UnityEngine;
using System;

public class textFountain : MonoBehaviour
{
	private bool success;
	private bool failure;
	
	public TextMesh number;
	
	private Transform myTrans;
	private Transform myCam;
	
	private float sizeParam1;
	private float sizeParam2;
	private float moveParam;
	private float startPos;
	private float endPos;
	
	private float size;
	private Vector3 popSize;
	
	public textFountain()
	{
		this.size = 1f;
		this.popSize = new Vector3(3.5f, 3.5f, 3.5f);
	}
		
	public virtual void Start()
	{
		this.myTrans = base.transform;
		this.myCam = Camera.main.transform;
		this.startPos = this.myTrans.position.y;
		this.endPos = this.myTrans.position.y + 1;
	}
	
	public virtual void Update()
	{
		this.myTrans.rotation = this.myCam.rotation;
		// Each scale phase advances by 8 per second, so it lasts about 1/8 s; Lerp clamps the
		// value once it passes 1.
		if (this.sizeParam1 < 1)
		{
			this.sizeParam1 += Time.deltaTime * 8;
			this.myTrans.localScale = Vector3.Lerp(new Vector3(0, 0, 0), this.popSize, this.sizeParam1);
		}
		else if (this.sizeParam2 < 1)
		{
			this.sizeParam2 += Time.deltaTime * 8;
			this.myTrans.localScale = Vector3.Lerp(this.popSize, new Vector3(1f, 1f, 1f) * this.size, this.sizeParam2);
		}
		else if (this.moveParam < 1)
		{
			// At 0.4 per second the rise and fade take 2.5 s, with alpha falling from 1 to 0.
			this.moveParam += Time.deltaTime * 0.4f;
			float y = Mathf.Lerp(this.startPos, this.endPos, this.moveParam);
			Vector3 position = this.myTrans.position;
			position.y = y;
			this.myTrans.position = position;
			float alpha = 1 - this.moveParam;
			Color color = this.number.renderer.material.color;
			color.a = alpha;
			this.number.renderer.material.color = color;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
	
	public virtual void setText(string t, Color c)
	{
		this.setText(t, c, 1f);
	}
	
	public virtual void setText(string t, Color c, float sizeScale)
	{
		this.number.text = t;
		this.number.renderer.material.color = c;
		// popSize is multiplied on each call, so a scale of 2 gives a 7 pop that settles to 2;
		// repeated calls compound it.
		this.popSize = this.popSize * sizeScale;
		this.size = sizeScale;
	}
}

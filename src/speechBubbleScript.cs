/*
 * Shows a speech bubble that follows a caster. A startup overload must run before Start, because
 * Start reads the caster and offsets, pops the bubble in from zero scale and may switch to the
 * left offset. Update then tracks the caster each frame, and destroyBubble shrinks and removes the
 * bubble after lifeInSeconds, or once the tutorial flag clears.
 */
using UnityEngine;
using System;

public class speechBubbleScript : MonoBehaviour
{
	private Transform myTrans;
	private Vector3 posOffset;
	private Vector3 posOffsetL;
	private Camera mainCamera;
	private tk2dCamera orthCamera;
	private Transform casterTrans;
	
	public Transform textTrans;
	public float lifeInSeconds;
	private bool isOn2DCamera;
	private bool isTut;
	public float layerHeight;
	
	public speechBubbleScript()
	{
		this.lifeInSeconds = 1.5f;
	}
	
	public virtual void Start()
	{
		this.myTrans = base.transform;
		this.mainCamera = Camera.main;
		this.orthCamera = (tk2dCamera)GameObject.Find("tk2dCamera").GetComponent(typeof(tk2dCamera));
		this.myTrans.localScale = new Vector3(0, 0, 0);
		// When the main camera looks toward negative z, screen left and right swap, so both x
		// offsets are negated to keep the bubble on the same screen side.
		if (this.mainCamera.transform.forward.z < 0)
		{
			this.posOffset.x = this.posOffset.x * -1;
			this.posOffsetL.x = this.posOffsetL.x * -1;
		}
		// The left offset is tried only for non-2D bubbles given two different offsets, when the
		// right-offset point projected onto the screen camera has x above 600. The bubble is then
		// scaled with a negative x, which mirrors it, and the text gets a negative x scale as
		// well.
		if (!this.isOn2DCamera && this.posOffset != this.posOffsetL && this.NormalizedViewportToWorldPoint(this.orthCamera, this.WorldToNormalizedViewportPoint(this.mainCamera, this.casterTrans.position + this.posOffset)).x > 600)
		{
			this.posOffset = this.posOffsetL;
			iTween.ScaleTo(this.myTrans.gameObject, iTween.Hash(new object[]
			{
				"scale",
				new Vector3(-0.5f, 0.5f, 0.5f),
				"time",
				0.75f,
				"easeType",
				"easeOutElastic"
			}));
			this.textTrans.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			iTween.ScaleTo(this.myTrans.gameObject, iTween.Hash(new object[]
			{
				"scale",
				new Vector3(0.5f, 0.5f, 0.5f),
				"time",
				0.75f,
				"easeType",
				"easeOutElastic"
			}));
		}
		// Tutorial bubbles get no timer; Update removes them once the showingTutorial preference
		// reads 0.
		if (!this.isTut)
		{
			this.Invoke("destroyBubble", this.lifeInSeconds);
		}
	}
	
	public virtual void Update()
	{
		// A destroyed caster stops position updates but leaves the bubble to its own lifetime, or a
		// tutorial bubble to the tutorial flag.
		if (this.casterTrans)
		{
			if (this.isOn2DCamera)
			{
				this.myTrans.position = this.casterTrans.position + this.posOffset + new Vector3(0, 0, 0);
			}
			else
			{
				// Maps a main-camera world point to the viewport and then to a screen-camera world
				// point; z is then pinned to 10.1.
				this.myTrans.position = this.NormalizedViewportToWorldPoint(this.orthCamera, this.WorldToNormalizedViewportPoint(this.mainCamera, this.casterTrans.position + this.posOffset));
				Vector3 position = this.myTrans.position;
				position.z = 10.1f;
				this.myTrans.position = position;
			}
		}
		if (this.isTut && PlayerPrefs.GetInt("showingTutorial") == 0)
		{
			this.destroyBubble();
		}
	}
	
	public virtual void destroyBubble()
	{
		iTween.ScaleTo(this.myTrans.gameObject, iTween.Hash(new object[]
		{
			"scale",
			new Vector3(0, 0, 0),
			"time",
			0.25f,
			"easeType",
			"easeInExpo"
		}));
		// The delay matches the 0.25 s shrink tween, so the bubble shrinks fully before it is
		// removed.
		UnityEngine.Object.Destroy(base.gameObject, 0.25f);
	}

	/// <summary>
	/// Only this overload sets the 2D flag; the others leave it false, so their bubbles are
	/// projected between cameras.
	/// </summary>
	public virtual void startup(Transform caster, Vector3 offset, bool is2D, int layer)
	{
		this.casterTrans = caster;
		this.posOffset = offset;
		this.posOffsetL = offset;
		this.isOn2DCamera = is2D;
		this.layerHeight = layer;
	}

	public virtual void startup(bool isTutorial, Transform caster, Vector3 offset, int layer)
	{
		this.casterTrans = caster;
		this.posOffset = offset;
		this.posOffsetL = offset;
		this.isTut = isTutorial;
		this.layerHeight = layer;
	}

	public virtual void startup(Transform caster, Vector3 offset, int layer)
	{
		this.casterTrans = caster;
		this.posOffset = offset;
		this.posOffsetL = offset;
		this.layerHeight = layer;
	}
	
	/// <summary>
	/// The right offset is the default, and Start switches to the left one when the right would
	/// land past the limit.
	/// </summary>
	public virtual void startup(Transform caster, Vector3 offsetLeft, Vector3 offsetRight, int layer)
	{
		this.casterTrans = caster;
		this.posOffset = offsetRight;
		this.posOffsetL = offsetLeft;
		this.layerHeight = layer;
	}
	
	/// <summary>
	/// Returns viewport x and y (0 to 1), with z remapped from eye distance to a -1 to 1 depth. In
	/// perspective, z equal to near gives (f+n-2f)/(f-n) = -1, and z equal to far gives 1.
	/// </summary>
	public virtual Vector3 WorldToNormalizedViewportPoint(Camera camera, Vector3 point)
	{
		point = camera.WorldToViewportPoint(point);
		if (camera.isOrthoGraphic)
		{
			point.z = 2 * (point.z - camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) - 1f;
		}
		else
		{
			point.z = (camera.farClipPlane + camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) + 1 / point.z * (-2 * camera.farClipPlane * camera.nearClipPlane / (camera.farClipPlane - camera.nearClipPlane));
		}
		return point;
	}
	
	public virtual Vector3 NormalizedViewportToWorldPoint(tk2dCamera camera, Vector3 point)
	{
		// Only x and y carry over: depth is replaced by 0.5 before unprojecting through the tk2d
		// screen camera.
		point.z = 0.5f;
		return camera.ScreenCamera.ViewportToWorldPoint(point);
	}
}

/*
 * Walks the object between random points in an XZ rectangle while playing a sprite-sheet animation
 * and swapping among four direction textures. Start derives the frame count from the texture
 * shape, scales the material to one frame, and picks the first target. Update moves the object,
 * then picks a texture from the movement since the previous frame, then advances the animation
 * frame on a timer.
 */
using System;
using UnityEngine;

public class TmpAnimation : MonoBehaviour {

	private int frameCount;
	public int framePerSecond;
	private float frameTime;
	private float timer;

	private int currentFrame;

	public Texture2D leftUp;
	public Texture2D leftDown;
	public Texture2D rightUp;
	public Texture2D rightDown;

	public Vector2 minWalkField;
	public Vector2 maxWalkField;

	private Vector3 lastPosition;
	private Vector3 lastPointPos;
	private float distance;

	private Vector3 nextWalkPoint;

	public float speed;
	void Start () {

		timer = 0f;
		// Frames are taken as square and laid side by side, so a 512x128 sheet gives 512 / 128 = 4
		// frames.
		frameCount = leftUp.width / leftUp.height;
		frameTime = 1f / (float)framePerSecond;

		// A scale of 1/frameCount shows one frame's width; SetMaterial then shifts the offset to
		// currentFrame/frameCount.
		GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f / frameCount,1f);
		SetWalkPoint ();
	}
	
	
	void Update () {

		Walk ();
		ChangeDirection ();

		timer += Time.deltaTime;
		if(timer >= frameTime){
			timer = 0f;
			currentFrame++;
			currentFrame %= frameCount;
			SetMaterial ();
		}
	}

	private void SetMaterial(){
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2((float)currentFrame/(float)frameCount,0f);
	}

	private void ChangeDirection(){

		Vector2 dir = new Vector2(transform.position.x - lastPosition.x, transform.position.z - lastPosition.z);

		// The XZ movement since the last call picks the texture by its dominant axis. The sign of
		// x chooses rightUp or leftDown, and the sign of z chooses rightDown or leftUp. A zero
		// delta falls into the first branch.
		if(dir.x >= 0 && Mathf.Abs(dir.x) >= Mathf.Abs(dir.y)){
			GetComponent<Renderer>().material.mainTexture = rightUp;
		}else if(dir.x <= 0 && Mathf.Abs(dir.x) >= Mathf.Abs(dir.y)){
			GetComponent<Renderer>().material.mainTexture = leftDown;
		}else if(dir.y <= 0 && Mathf.Abs(dir.x) <= Mathf.Abs(dir.y)){
			GetComponent<Renderer>().material.mainTexture = rightDown;
		}else if(dir.y >= 0 && Mathf.Abs(dir.x) <= Mathf.Abs(dir.y)){
			GetComponent<Renderer>().material.mainTexture = leftUp;
		}

		lastPosition = transform.position;
	}

	private void SetWalkPoint(){
		nextWalkPoint = new Vector3(UnityEngine.Random.Range(minWalkField.x, maxWalkField.x), transform.position.y,
			UnityEngine.Random.Range(minWalkField.y, maxWalkField.y));

		lastPointPos = transform.position;
		distance = Vector3.Distance(nextWalkPoint,lastPointPos);
	}

	private void Walk(){

		transform.position += Vector3.Normalize(nextWalkPoint - transform.position) * Time.deltaTime * speed;

		// The target counts as reached once the object is as far from the leg's start as the
		// target was. An overshoot within one frame therefore still triggers a new point.
		if(Vector3.Distance(transform.position,lastPointPos) >= distance){
			SetWalkPoint();
		}
	}
}

/*
 * Fades a full-screen tinted quad in and out over the game view. Cover starts a fade-in that lasts
 * at least the requested time. Update then advances the alpha each frame and fades it back out.
 * LateUpdate keeps the quad sized to the game camera's orthographic view and pushes the color to
 * the material while a fade runs.
 */
using UnityEngine;

public class CoverCamera : MonoBehaviour
{
	public Camera gameCamera;
	public GameObject background;

	private Camera coverCamera;

	private Vector3 backgroundScale;
	private Transform backgroundTransform;
	private Material backgroundMaterial;
	
	private Color backgroundColor;
	private float backgroundAlpha;
	private float backgroundAlphaIncSpeed;
	private float backgroundAlphaDecSpeed;
	private int backgroundAlphaDir;
	private float backgroundAlphaIncTime;
	
	private void Start()
	{
		coverCamera=camera;
		
		backgroundScale=Vector3.one;
		backgroundTransform=background.transform;
		backgroundMaterial=background.renderer.sharedMaterial;
		
		backgroundAlpha=0;
		backgroundAlphaDir=0;
		
		background.SetActive(false);
	}

	public void Cover(Color color,float incTime,float incSpeed,float decSpeed)
	{
		backgroundColor=color;
		backgroundAlphaDir=1;
		// Taking the larger value means a shorter new request never cuts a running cover short.
		backgroundAlphaIncTime=Mathf.Max(incTime,backgroundAlphaIncTime);
		backgroundAlphaIncSpeed=incSpeed;
		backgroundAlphaDecSpeed=decSpeed;
		background.SetActive(true);
	}

	private void Update()
	{
		if(backgroundAlphaDir==1)
		{
			// Alpha stops at 1 while the timer keeps running: with incSpeed 2 and incTime 1, it is
			// full after 0.5 s and holds another 0.5 s.
			backgroundAlpha=Mathf.Min(backgroundAlpha+backgroundAlphaIncSpeed*Time.deltaTime,1);
			backgroundColor.a=backgroundAlpha;
			backgroundAlphaIncTime-=Time.deltaTime;
			if(backgroundAlphaIncTime<=0)
			{
				backgroundAlphaIncTime=0;
				backgroundAlphaDir=-1;
			}
		}
		else if(backgroundAlphaDir==-1)
		{
			backgroundAlpha-=backgroundAlphaDecSpeed*Time.deltaTime;
			if(backgroundAlpha<=0)
			{
				backgroundAlpha=0;
				backgroundAlphaDir=0;
				background.SetActive(false);
			}
			backgroundColor.a=backgroundAlpha ;
		}
	}

	private void LateUpdate()
	{
		var orthographicSize=gameCamera.orthographicSize;
		
		coverCamera.orthographicSize=orthographicSize;
		
		backgroundScale.x=coverCamera.aspect*orthographicSize*2;
		// An orthographic size is half the visible height, hence the doubling.
		backgroundScale.y=orthographicSize*2;
		backgroundTransform.localScale=backgroundScale;
		
		if(backgroundAlphaDir!=0)
		{
			backgroundMaterial.SetColor("_TintColor",backgroundColor);
		}
	}

}

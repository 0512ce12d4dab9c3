/*
 * Spins a map circle sprite around its Z axis each physics step while rotation is on, and tints
 * its material.
 */
using UnityEngine;

public class CityCircle : MonoBehaviour
{
	private bool rotation = false;
	private Vector3 speed = new Vector3(0f, 0f, 1f);
	private Color current = Color.white;
	
	void Start () 
	{
	}
	
	void FixedUpdate () 
	{
		if (rotation == true)
		{
			transform.Rotate(speed);
		}
	}

	public void SetColor(Color c)
	{
		Material mat = this.gameObject.GetComponent<SpriteRenderer>().material;
		
		mat.color = c;
	}
	
	public void SetRotation(bool value)
	{
		rotation = value;
		
		if (rotation == false)
		{
			// Stopping the spin keeps the X angle and zeroes Y and Z, which returns the circle to
			// its unrotated orientation.
			Quaternion q = transform.localRotation;
			q.eulerAngles = new Vector3( q.eulerAngles.x, 0, 0);
			transform.localRotation = q;
		}
	}
}

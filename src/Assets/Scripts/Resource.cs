/*
 * Pairs a resource name with a path; Texture stays null until assigned.
 */
using UnityEngine;

public class Resource
{
	public string ResourceName;
	public string URL;
	public Texture2D Texture;

	public Resource(string resorce_name, string path)
	{
		this.ResourceName = resorce_name;
		this.URL = path;
	}
}

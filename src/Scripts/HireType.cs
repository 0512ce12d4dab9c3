/*
 * Holds the cost, quality and city type of one hire option; the constructor leaves open false.
 */
using UnityEngine;

public class HireType 
{
	public int HireCost;
	public Enums.HireQuality Quality;
	public Enums.CityType Type;
	public	bool open;

	public HireType(Enums.CityType t, Enums.HireQuality q, int cost)
	{
		Quality = q;
		Type = t;
		HireCost = cost;
	}

	void Start()
	{

	}

	void Update()
	{

	}
}

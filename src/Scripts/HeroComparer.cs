/*
 * Sorts heroes in this order: chosen heroes first, then higher RareLevel, then higher Level, then
 * larger raw stat sum plus Health, then lower ID. It returns 0 only for equal IDs. Each RareLevel
 * read makes a BalanceController lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroComparer : IComparer<Hero>
{
	public HeroComparer()
	{

	}

	public int Compare(Hero h1, Hero h2)
	{
		if (h1.isChoosen && !h2.isChoosen)
		{
			return -1;
		}
		if (h2.isChoosen && !h1.isChoosen)
		{
			return 1;
		}
		if (h1.RareLevel > h2.RareLevel)
		{
			return -1;
		}
		else if (h2.RareLevel > h1.RareLevel)
		{
			return 1;
		}
		if (h1.Level > h2.Level)
		{
			return -1;
		}
		else if (h2.Level > h1.Level)
		{
			return 1;
		}

		float stat_1 = h1.GetStatSum();
		float stat_2 = h2.GetStatSum();

		if (stat_1 + h1.Health > stat_2 + h2.Health)
		{
			return -1;
		}
		if (stat_1 + h1.Health < stat_2 + h2.Health)
		{
			return 1;
		}

		if (h1.ID < h2.ID)
		{
			return -1;
		}
		else if (h1.ID > h2.ID)
		{
			return 1;
		}
		return 0; //equal
	}
}

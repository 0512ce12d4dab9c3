/*
 * Fills a post-battle report with one card per hero for each side from BattleController
 * statistics, refreshing whenever the window is shown. Each hero's efficiency is its damage
 * relative to the hero at index 0 of the same side.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReportWindow : MonoBehaviour
{

	public List < ReportCard> MyHeroesList = new List<ReportCard> ();
	public List < ReportCard> EnemyHeroesList = new List<ReportCard> ();
    // Use this for initialization
    
	void Start ()
    {
	
	}


	void OnEnable ()
	{
		UpdateWindow ();
	}

    public void UpdateWindow()
    {
		// Side 0 fills MyHeroesList and side 1 EnemyHeroesList; index 0 of each side is the
		// reference for efficiency.
		BattleStatistic centerAnalitic = BattleController.Instance.GetAnalytic(0,0);

		for (int i = 0; i < MyHeroesList.Count; i++)
		{
			ReportCard report = MyHeroesList[i];
			BattleStatistic analitic = BattleController.Instance.GetAnalytic(i, 0);

			if (analitic != null)
			{
				// Efficiency is written into the statistic object before SetInfo reads it. A
				// reference damage of zero or less gives 0, and this side's value is then raised
				// to at least 0.2, so 0 becomes 0.2.
				analitic.Efficiency = centerAnalitic.Damage > 0 ? analitic.Damage / centerAnalitic.Damage : 0;
				if (analitic.Efficiency < 0.2f)
				{
					analitic.Efficiency = 0.2f;
				}

				report.SetInfo(analitic);
				
				report.gameObject.SetActive(true);
			}
			else
			{
				// Slots without statistics are hidden.
				report.gameObject.SetActive(false);
			}
		}

		BattleStatistic centerEnemyAnalitic = BattleController.Instance.GetAnalytic(0,1);

		for (int i = 0; i < EnemyHeroesList.Count; i++)
		{
			ReportCard report = EnemyHeroesList[i];
			BattleStatistic analitic = BattleController.Instance.GetAnalytic(i, 1);

			if (analitic != null)
			{
				// The enemy side gets no 0.2 floor, so its efficiency can stay 0.
				analitic.Efficiency = centerEnemyAnalitic.Damage > 0 ? analitic.Damage / centerEnemyAnalitic.Damage : 0;
				report.SetInfo(analitic);

				report.gameObject.SetActive(true);
			}
			else
			{
				report.gameObject.SetActive(false);
			}
		}




    }

	public void Close()
	{
		Interface.Instance.CloseReportWindow();
	}
}

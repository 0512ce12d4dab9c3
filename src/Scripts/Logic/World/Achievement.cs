/*
 * Tracks progress toward one achievement type; the Progress setter clamps values above
 * maxProgress, so with maxProgress 10, setting 12 stores 10.
 */
using UnityEngine;
using System;

public class Achievement {
    private int progress;
    public int maxProgress;
    public Enums.AchievementType CurrentType;

    public Achievement(Enums.AchievementType t) {
        CurrentType = t;
    }

    public int Progress {
        get { return progress; }

        set {
            if (value <= maxProgress) {
                progress = value;
            }
            else {
                progress = maxProgress;
            }
        }

    }
}

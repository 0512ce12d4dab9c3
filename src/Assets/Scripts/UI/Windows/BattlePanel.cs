/*
 * Pre-battle screen for a league match. OnEnable calls UpdateWindow, which colours up to five
 * fight-history marks and moves a hint over the slot of the next battle. It then fills the
 * player's side from Player and the opponent's side from OnlineBuffer.CurrentEnemy. ToBattle hands
 * off to ServerController to start the league battle, and Back returns to the league list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Server;

public class BattlePanel : MonoBehaviour {
    public Image HeroIcon;
    public Image EnemyIcon;
    public Image LeagueIcon;
    public Text LeagueLabel;
    public Text HeroName;
    public Text HeroRank;
    public Text HeroRating;

    public Text EnemyName;
    public Text EnemyRank;
    public Text EnemyRating;

    public GameObject BattleHint;
    public Text HintLabel;
    public List<ImageSwitcher> MarkList=new List<ImageSwitcher>();
    int LeagueType;
    public int RecordState;
    // Use this for initialization
    void Start() {

    }

    void OnEnable() {
        UpdateWindow();
    }

    void UpdateWindow() {
        SetButtons();
        ShowHint();

        string leagueName = TextController.Instance.getText(LeagueController.Instance.CurrentLeagueInfo.Description).ToUpper();
        LeagueLabel.text = leagueName;
        
        // A null sprite leaves the previously shown icon in place; the enemy icon below follows
        // the same rule.
        Sprite playerIcon = Storage.Instance.getProfile(Player.Instance.IconID);
        if (playerIcon != null) {
            HeroIcon.sprite = playerIcon;
        }
        HeroRank.text = Player.Instance.Level + "";
        HeroRating.text = Player.Instance.Glory+"";

        PublicUser enemy=OnlineBuffer.Instance.CurrentEnemy;
        if (enemy != null) {
            Debug.Log("Current Enemy:"+enemy.UserID);
            Debug.Log("Current Enemy:" + enemy.UserName);
            Debug.Log("Current Enemy:" + enemy.Glory);

            EnemyRank.text = enemy.Level + "";
            EnemyName.text = enemy.UserName;
            EnemyRating.text = enemy.Glory+"";
                // The enemy icon is looked up by FactionID, while the player's icon uses IconID.
                Sprite sprite = Storage.Instance.getProfile(enemy.FactionID);
            if (sprite != null) {
                EnemyIcon.sprite = sprite;
            }
        }else {
            Debug.Log("Enemy null");
        }

    }

    public void ToBattle() {
        ServerController.Instance.StartLeagueBattle();
    }

    public void Back() {
        Interface.Instance.CloseBattleStart();
        Interface.Instance.ShowLeagueList();
    }
    /// <summary>
    /// Pairs marks with history in reverse order, capped at five. With n = min(Count, 5), mark i
    /// shows Battles[n-1-i]. Example: for 3 fights, mark 0 gets Battles[2], mark 1 gets Battles[1],
    /// mark 2 gets Battles[0], and marks 3 and 4 get -1 (empty). Entries past index 4 are never
    /// shown. State 0 means isWin &gt; 0, and state 1 covers everything else.
    /// </summary>
    void  SetButtons() {
        
        List<FightInfo> Battles = LeagueController.Instance.FightHistory;
        int battle_count = Battles.Count;

        if (battle_count > 5) {
            battle_count = 5;
        }

        for (int i = 0; i < MarkList.Count; i++) {
            ImageSwitcher m = MarkList[i];
            if (battle_count - 1 >= 0) {
                FightInfo battle = Battles[battle_count - 1];
                if (battle.isWin>0) {
                    m.SetState(0);
                } else {
                    m.SetState(1);
                }  
            } else {

                m.SetState(-1);
            }
            battle_count--;
           
        }
        
    }

    /// <summary>
    /// The next battle number is Count+1, capped at 5. With 2 fights recorded, the hint moves over
    /// MarkList[2] and reads "3RD BATTLE". With 4 or more fights it stays on the fifth mark, so
    /// MarkList then needs at least five entries. Only the x of the local position changes.
    /// </summary>
    public void ShowHint() {
        List<FightInfo> Battles = LeagueController.Instance.FightHistory;
        int battle_count = Battles.Count+1;
        if (battle_count > 5) {
            battle_count = 5;
        }
        Vector3 pos = BattleHint.transform.localPosition;
        if (battle_count == 1) {
            pos.x = MarkList[0].transform.localPosition.x;
            HintLabel.text = "1ST BATTLE";
            
        } else if (battle_count == 2) {

            pos.x = MarkList[1].transform.localPosition.x;
            HintLabel.text = "2ND BATTLE";
        }
        else if (battle_count == 3) {

            pos.x = MarkList[2].transform.localPosition.x;
            HintLabel.text = "3RD BATTLE";
        }
        else if (battle_count == 4) {

            pos.x = MarkList[3].transform.localPosition.x;
            HintLabel.text = "4TH BATTLE";
        }
        else if (battle_count == 5) {

            pos.x = MarkList[4].transform.localPosition.x;
            HintLabel.text = "5TH BATTLE";
        }
        BattleHint.transform.localPosition = pos;

    }

}

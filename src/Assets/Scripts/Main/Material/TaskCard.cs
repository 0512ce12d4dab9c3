/*
 * Renders one task as a list card, picking its task by the card's Index from the balance data's
 * sorted tasks. A task at full progress shows the collect button on a green sprite with no
 * material. Otherwise it shows a progress count on a blue sprite with the disabled material.
 * Collect sends the shown task's DynamicID to the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskCard : ListMember {

    #region Unity
    public Text TaskName;
    public Text TaskDesc;
    public Text RewardGold;
    public Text RewardCrystal;
    public Text RewardExp;

    public Image Icon;

    public GameObject CollectButton;

    public Image Background;

    public Text ProgressNow;
    public GameObject ProgressPanel;

    public Sprite BlueButton;
    public Sprite GreenButton;
    #endregion

    #region private variables
    /// <summary>
    /// Set by UpdateInfo even when the task type is missing; Collect needs it set first.
    /// </summary>
    public TaskInfo CurrentTask;
    #endregion

    #region public methods

    public override void SetType(int i) { }

    public void Collect() {
        ServerController.Instance.CollectTaskReward(CurrentTask.DynamicID);
    }

    public override void MakeSelected() {

    }

    public override void UpdateInfo() {
        int id = Index;
        TaskInfo task = BalanceController.Instance.GetSortedTask(id);
        if (task != null) {
            CurrentTask = task;
            TaskType type = BalanceController.Instance.GetTaskType(task.TypeID);
            if (type != null) {
                TaskName.text = TextController.Instance.getText(type.Name);
                // For TypeID 3 the key is "Tasks3.des", and each "<x>" in the text becomes
                // ParameterMax.
                string desc = TextController.Instance.getText("Tasks" + task.TypeID + ".des");
                desc = desc.Replace("<x>", "" + CurrentTask.ParameterMax);
                TaskDesc.text = desc;

                RewardGold.text = "" + task.RewardGold;
                RewardCrystal.text = "" + task.RewardCrystals;
                RewardExp.text = "" + task.RewardExp;

                // A ProgressProcent of 1.0 or more counts as complete; below that, Progress 3 and
                // ParameterMax 10 show as "3/10".
                if (task.ProgressProcent >= 1.0f) {
                    this.CollectButton.SetActive(true);
                    this.ProgressPanel.SetActive(false);
                    this.Background.material = null;
                    this.BackImage.sprite = GreenButton;
                } else {
                    this.CollectButton.SetActive(false);                    
                    this.ProgressNow.text = "" + task.Progress + "/" + task.ParameterMax;
                    this.ProgressPanel.SetActive(true);
                    this.Background.material = Interface.Instance.DisabledMaterial;
                    this.BackImage.sprite = BlueButton;
                }

                Sprite icon = Storage.Instance.GetTaskIcon(task.TypeID);
                // Without an icon the card keeps whatever sprite it already had.
                if (icon != null) {
                    this.Icon.sprite = icon;
                    this.Icon.SetNativeSize();
                }
            }
        }


    }

    #endregion

}

/*
 * Prompt shown when the player lacks a resource. SetInfo fills in the text, the shortfall and the
 * resource icon. Buy closes every window and opens the resource shop, and Close shuts message
 * window 5.
 */
using UnityEngine;
using UnityEngine.UI;

using gs;

public class NeedResourceWindow : WarningWindow
{

    public Text Message;
    public Text PointsLabel;

    public ImageSwitcher IconSwitch;

    // Use this for initialization
    void Start()
    {
        AutoHide = false;
    }

    public void SetInfo(string message, int need_points, ResourceType resource_type)
    {
        Message.text = message;
        PointsLabel.text = need_points.ToString();
        // Icon states start at 0 while the enum used here starts at 1, so enum value 1 maps to
        // state 0.
        int type = (int)resource_type - 1;
        IconSwitch.SetState(type);
    }

    public void Buy() {
        Interface.Instance.CloseAllWindows();
        Interface.Instance.OpenResourceShop();
    }

    public void Close() {
        Interface.Instance.CloseMessageWindow(5);
    }
}

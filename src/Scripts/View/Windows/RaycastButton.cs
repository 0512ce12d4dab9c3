/*
 * Lets other code trigger the Button on this object as if it were clicked, by invoking its onClick
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class RaycastButton : MonoBehaviour
{
    public RaycastButton()
    {
    }

    public void Press()
    {
        Button b = GetComponent<Button>();

        if (b != null)
        {
            b.onClick.Invoke();
        }
    }
}

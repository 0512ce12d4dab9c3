/*
 * Aims the object from the world origin toward a target and moves it to where that aim first meets
 * a masked collider.
 */
using UnityEngine;

public class MagicArrow : MonoBehaviour
{

    public LayerMask Mask;

    void Start()
    {

    }

    void Update()
    {

    }

    public void UpdatePosition(Vector3 nextPosition)
    {
        Vector3 curPos = Vector3.zero;

        Vector2 delta = new Vector2(nextPosition.x - curPos.x, nextPosition.y - curPos.y);
        float angle = Vector2.Angle(delta, new Vector2(0.0f, 1.0f));
        // Angle is unsigned, so the sign of x sets the turn direction: target (1,1) gives 45
        // degrees and a z rotation of -45.
        float coef = -Mathf.Sign(delta.x) * angle;
        Quaternion qu = transform.localRotation;
        qu.eulerAngles = new Vector3(0.0f, 0.0f, coef);
        transform.localRotation = qu;
        RaycastHit2D hit = Physics2D.Raycast(Vector2.zero, delta, 20.0f, Mask);
        transform.position = hit.point;
    }

    public void SetVisible(bool value)
    {
        gameObject.SetActive(value);
    }
}

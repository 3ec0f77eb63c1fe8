using UnityEngine;

/// <summary>
/// A world on the map, shrunk a little while the finger holds it.
/// </summary>
public class WorldTextButton : MonoBehaviour
{
    private bool pressed;

    public void onFingerPressed()
    {
        pressed = true;
        transform.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    /// <summary>
    /// Called each frame the finger is held; the pressed look ends once it leaves this world.
    /// </summary>
    public void onFingerMoved()
    {
        if (pressed)
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(point.x, point.y), Vector2.zero);
            if (hit.collider != GetComponent<Collider2D>())
            {
                onFingerReleased();
            }
        }
    }

    public void onFingerReleased()
    {
        pressed = false;
        transform.localScale = Vector3.one;
    }
}

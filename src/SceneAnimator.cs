/*
 * Fades the screen to a colour, requests a level load once it is fully covered, then fades back
 * out and removes itself. loadLevel makes an object that is kept through loads, so the same Update
 * carries on in the new scene. Alpha climbs by deltaTime/fadeOutTime to 1, then falls by
 * deltaTime/fadeInTime to 0, and OnGUI draws a full-screen quad at that alpha.
 */
using UnityEngine;

/// <summary>
/// Fades the screen to a colour, loads a level under it and fades back in.
/// </summary>
public class SceneAnimator : MonoBehaviour
{
    private int level;
    private float fadeOutTime;
    private float fadeInTime;
    private Color color;
    private float alpha;
    private bool levelLoaded;

    public static void loadLevel(int level, float fadeOutTime, float fadeInTime, Color color)
    {
        GameObject animatorObject = new GameObject("SceneAnimator");
        DontDestroyOnLoad(animatorObject);
        SceneAnimator animator = animatorObject.AddComponent<SceneAnimator>();
        animator.level = level;
        animator.fadeOutTime = fadeOutTime;
        animator.fadeInTime = fadeInTime;
        animator.color = color;
    }

    private void Update()
    {
        if (!levelLoaded)
        {
            // A fadeOutTime of 0 makes the step infinite, so the level is requested on the first
            // Update.
            alpha += Time.deltaTime / fadeOutTime;
            if (alpha >= 1f)
            {
                alpha = 1f;
                levelLoaded = true;
                Application.LoadLevel(level);
            }
        }
        else
        {
            alpha -= Time.deltaTime / fadeInTime;
            if (alpha <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnGUI()
    {
        GUI.color = new Color(color.r, color.g, color.b, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
    }
}

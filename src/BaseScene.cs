using UnityEngine;

/// <summary>
/// Base of the game's scenes: starts the scene and hands the device back key to it.
/// </summary>
public abstract class BaseScene : MonoBehaviour
{
    private void Start()
    {
        onStart();
    }

    /// <summary>
    /// The back key is handled before the scene's own update of the same frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackButtonPressed();
        }
        onUpdate();
    }

    public abstract void onStart();

    public abstract void onUpdate();

    public abstract void onBackButtonPressed();
}

/*
 * Draws a debug button that sets the saved UnlockLevel to 18, saves the slot and reloads the
 * active scene.
 */
using BeltaFen.App;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugModeShop : MonoBehaviour
{
    void OnGUI()
    {
        if ((GUI.Button(new Rect(10, 30, 250, 50), "Unlock level")))
        {
            DataSlot.Current().UnlockLevel = 18;
            DataSlot.Save();

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}

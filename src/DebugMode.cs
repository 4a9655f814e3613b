/*
 * Debug overlay helpers that build text dumps of the turn order, the wall queue, the saved data
 * slot, team 1's equipment and the main menu state. Each draws its dump with GUI.TextArea, which
 * Unity only allows inside OnGUI. Update keeps a smoothed frame time and an fps value in public
 * fields.
 */
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.App.Game.Props;
using BeltaFen.GUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugMode : MonoBehaviour
{
    /// <summary>
    /// Assigned in the constructor, so it holds the most recently constructed DebugMode.
    /// </summary>
    public static DebugMode Instance = null;

    public Bullet Bullet;
    public static float Power;
    public float fpsText;
    public float deltaTime;

    /// <summary>
    /// A scratch buffer shared by all helpers; each one clears it first, so text from one never
    /// carries into another.
    /// </summary>
    string _txt = string.Empty;

    Equipment _tmp = new Equipment(false);

    public string error = string.Empty;

    public DebugMode()
    {
        Instance = this;
    }

    void Awake()
    {

    }

    /// <summary>
    /// Wraps the player at OrderIndex in red rich-text tags, which render as colour because the
    /// style enables richText.
    /// </summary>
    void PlayerInfo()
    {
        _txt = string.Empty;
        for (var i = 0; i < PlayersTurnBasedController.PlayerOrderList.Players.Count; i++)
        {
            if (i == PlayersTurnBasedController.PlayerOrderList.OrderIndex)
                _txt += "<color=red>";

            _txt += PlayersTurnBasedController.PlayerOrderList.Players[i].Player.name + "\n";
            _txt += PlayersTurnBasedController.PlayerOrderList.Players[i].SkipTurn + "\n";
            _txt += "-----\n\n";

            if (i == PlayersTurnBasedController.PlayerOrderList.OrderIndex)
                _txt += "</color>";
        }

        GUIStyle _x = new GUIStyle();
        _x.normal.textColor = Color.white;
        _x.wordWrap = true;
        _x.richText = true;

        GUI.TextArea(new Rect(10, 70, 500, 300), _txt, _x);
    }

    /// <summary>
    /// Prints both column heights, then one "Height: Side: Time" row per queued entry.
    /// </summary>
    void ReadWallQueue()
    {
        _txt = string.Empty;
        _txt += "Left Col Height: " + Wall.Instance.LeftColumn.Count + "\n";
        _txt += "Right Col Height: " + Wall.Instance.RightColumn.Count + "\n";
        for (var i = 0; i < Wall.Instance.QueueController.BlockCounterQueue.Count; i++)
        {
            _txt += Wall.Instance.QueueController.BlockCounterQueue[i].Height + ": ";
            _txt += Wall.Instance.QueueController.BlockCounterQueue[i].Side + ": ";
            _txt += Wall.Instance.QueueController.BlockCounterQueue[i].Time + "\n";
        }

        GUIStyle _x = new GUIStyle();
        _x.normal.textColor = Color.white;
        _x.wordWrap = true;
        _x.richText = true;

        GUI.TextArea(new Rect(550, 70, 500, 300), _txt, _x);
    }

    void ReadDataSlot()
    {
        _txt = string.Empty;
        _txt += "Coins: " + DataSlot.Current().Coins + "\n";
        _txt += "CurrentLevel: " + DataSlot.Current().CurrentLevel + "\n";
        _txt += "GreenCard: " + DataSlot.Current().GreenCard + "\n";
        _txt += "MusicVol: " + DataSlot.Current().MusicVol + "\n";
        _txt += "SoundVol: " + DataSlot.Current().SoundVol + "\n";
        _txt += "Score: " + DataSlot.Current().Score + "\n";
        _txt += "UnlockLevel: " + DataSlot.Current().UnlockLevel + "\n";
        _txt += "Vibration: " + DataSlot.Current().Vibration + "\n";

        GUIStyle _x = new GUIStyle();
        _x.normal.textColor = Color.white;
        _x.wordWrap = true;
        _x.richText = true;

        GUI.TextArea(new Rect(150, 70, 500, 400), _txt, _x);
    }

    void ReadEquipment()
    {
        _txt = string.Empty;
        for (var i = 0; i < PlayersTurnBasedController.Team1Equipment.Weapon.Count; i++)
        {
            _txt += PlayersTurnBasedController.Team1Equipment.Weapon[i].Name + ": " + PlayersTurnBasedController.Team1Equipment.Weapon[i].Amount + "\n";
        }

        // Drawn with the default style, so no rich text or white text colour is set here.
        GUI.TextArea(new Rect(550, 70, 200, 300), _txt);
    }

    void ReadTest()
    {
        _txt = string.Empty;

        GUI.TextArea(new Rect(750, 70, 200, 300), _txt);
    }

    void ReadMainMenu()
    {
        _txt = string.Empty;
        for (var i = 0; i < Game.MainMenu._MainMenu.Count; i++)
        {
            _txt += Game.MainMenu._MainMenu[i].Icon + ": " + Game.MainMenu._MainMenu[i].Active.ToString() + "\n";
        }

        // The null check keeps Icon from being read off a null active entry.
        if (Game.MainMenu.GetActive() == null)
            _txt += "MainMenu.GetActive().Icon : null \n";
        else
            _txt += "MainMenu.GetActive().Icon : " + Game.MainMenu.GetActive().Icon.ToString() + "\n";

        GUIStyle _x = new GUIStyle();
        _x.normal.textColor = Color.white;
        _x.wordWrap = true;
        _x.richText = true;

        GUI.TextArea(new Rect(550, 70, 500, 300), _txt, _x);
    }

    private void OnGUI()
    {
    }

    void Update()
    {
        // An exponential moving average that moves 10% toward each new frame time: from 0.02 with
        // a 0.03 frame it becomes 0.021, giving 47.6 fps, which rounds up to 48. It starts from 0,
        // so early readings run high.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        var fps = 1.0f / deltaTime;
        fpsText = Mathf.Ceil(fps);
    }
}

/*
 * Plays the map transition between levels. Awake reads the level just played from GameCircle and
 * gives each map element its icon from LevelDB. It also marks the element that holds that level
 * and keeps references to it and to the element holding the next level. On enable the view scrolls
 * to the active element and waits 1.5 seconds, then plays its firework. Next it either swaps the
 * icon in place or tints the path toward the next map, and three seconds later it loads the next
 * level's scene. OnEnable and the later steps use ActiveMap directly, so Awake must have found it.
 */
using DigitalRuby.Tween;
using BeltaFen;
using BeltaFen.App;
using BeltaFen.App.Game;
using BeltaFen.GUI;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameMap : MonoBehaviour
{
    private GameObject MapElements;
    /// <summary>
    /// Sprites are loaded from the Resources folder "map", and every icon is looked up in this
    /// array by sprite name.
    /// </summary>
    private Sprite[] LevelIcons;

    private GameObject ActiveMap;
    private GameObject ActiveMapEffect;
    private GameObject ActiveMapCurrentPointer;
    private TextMeshProUGUI ActiveMapCurrentPointerText;
    private GameObject NextMap;
    private GameObject NextMapEffect;
    private GameObject NextMapCurrentPointer;
    private TextMeshProUGUI NextMapCurrentPointerText;

    /// <summary>
    /// ID of the level just played. The next level is always taken as this value plus one.
    /// </summary>
    private int CurrentLevel;

    private ScrollRect ScrollRect;

    // Use this for initialization
    void Awake()
    {
        LevelIcons = Resources.LoadAll<Sprite>("map");

        ScrollRect = gameObject.transform.Find("Scroll View").GetComponent<ScrollRect>();

        // Children of this object are the map elements, and they sit next to other children that
        // are filtered out by name below.
        MapElements = gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").Find("Map Element").gameObject;

        int _map = 0;

        CurrentLevel = GameCircle.Instance.LevelSettings.ID;
        LevelDBStruct _active_level = null;

        for (int i = 0; i < MapElements.transform.childCount; i++)
        {
            if (MapElements.transform.GetChild(i).name.Contains("Map"))
            {

                // TrimStart strips any leading run of the characters M, a, p and space, so "Map 3"
                // gives 3. Anything left that is not a number makes int.Parse throw.
                _map = int.Parse(MapElements.transform.GetChild(i).name.TrimStart(new char[] { 'M', 'a', 'p', ' ' }));
                // First throws if no loaded sprite carries the icon name LevelDB returns for this
                // map.
                MapElements.transform.GetChild(i).GetComponent<Image>().overrideSprite = LevelIcons.Where(t => t.name == LevelDB.GetIconForMap(_map, CurrentLevel).Icon).First();
                // The assignment in the condition keeps the level data so its Index can label the
                // pointer.
                if ((_active_level = LevelDB.LevelIsOnMap(_map, CurrentLevel)) != null)
                {
                    MapElements.transform.GetChild(i).Find("Current Level").gameObject.active = true;
                    MapElements.transform.GetChild(i).Find("Current Level").Find("Text").GetComponent<TextMeshProUGUI>().text = _active_level.Index.ToString();
                    ActiveMap = MapElements.transform.GetChild(i).gameObject;
                    ActiveMapEffect = ActiveMap.transform.Find("Firework").gameObject;
                    ActiveMapCurrentPointer = ActiveMap.transform.Find("Current Level").gameObject;
                    ActiveMapCurrentPointerText = ActiveMapCurrentPointer.transform.Find("Text").GetComponent<TextMeshProUGUI>();
                }

                // If the current and next levels share a map, Next* and ActiveMap* refer to the
                // same element.
                if (LevelDB.LevelIsOnMap(_map, CurrentLevel + 1) != null)
                {
                    NextMap = MapElements.transform.GetChild(i).gameObject;
                    NextMapEffect = NextMap.transform.Find("Firework").gameObject;
                    NextMapCurrentPointer = NextMap.transform.Find("Current Level").gameObject;
                    NextMapCurrentPointerText = NextMapCurrentPointer.transform.Find("Text").GetComponent<TextMeshProUGUI>();
                }

                // A completed map has every child whose name contains "Image" tinted yellow, which
                // marks its path as done.
                if (LevelDB.GetIconForMap(_map, CurrentLevel).CompletedMap)
                {
                    for (int x = 0; x < MapElements.transform.GetChild(i).childCount; x++)
                    {
                        if (MapElements.transform.GetChild(i).GetChild(x).name.Contains("Image"))
                        {

                            MapElements.transform.GetChild(i).GetChild(x).GetComponent<Image>().color = new Color(1, 1, 0.4f, 1);
                        }
                    }
                }

            }
        }
    }

    void Start()
    {

    }

    void OnEnable()
    {
        // Sets the content position so ActiveMap is visible at once, without scrolling to it.
        ScrollRect.content.localPosition = ScrollRect.GetSnapToPositionToBringChildIntoView(ActiveMap.GetComponent<RectTransform>());
        // Only the completion callback is used, so the tween serves as a 1.5 second delay before
        // the effect.
        TweenFactory.Tween("Map_wait", 0f, 1f, 1.5f, TweenScaleFunctions.UnscaleTime, null, t =>
        {
            ShowEffectToActiveLevel();
        });
    }

    private void ShowEffectToActiveLevel()
    {
        ActiveMapEffect.active = true;
        ShowNextLevel();

    }

    private void ShowNextLevel()
    {
        LevelDBStruct _currentLevelData = LevelDB.GetLevel(CurrentLevel);
        LevelDBStruct _nextLevelData = LevelDB.GetLevel(CurrentLevel + 1);

        // After the last level there is no next data, so nothing is shown or loaded.
        if (_nextLevelData == null)
        {
            return;
        }

        // If both levels share a map, the same element just switches to the next level's icon and
        // number.
        if (_currentLevelData.Map == _nextLevelData.Map)
        {
            ActiveMap.GetComponent<Image>().overrideSprite = LevelIcons.Where(t => t.name == _nextLevelData.Icon).First();
            ActiveMapCurrentPointerText.text = _nextLevelData.Index.ToString();
            WaitAndLoad(_nextLevelData.SceneName);
        }
        else
        {
            // The last two children are left out, and the rest are treated as path segments in
            // child order.
            int _childCount = ActiveMap.transform.childCount - 2;
            Image[] _childs = new Image[_childCount];

            // Slots for children whose name lacks "Image" stay null.
            for (int i = 0; i < _childCount; i++)
                if (ActiveMap.transform.GetChild(i).name.Contains("Image"))
                    _childs[i] = ActiveMap.transform.GetChild(i).GetComponent<Image>();


            ActiveMap.GetComponent<Image>().overrideSprite = LevelIcons.Where(t => t.name == _currentLevelData.ComplatedIcon).First();
            ActiveMapCurrentPointer.active = false;
            // The path lights up one segment at a time. With 7 children, 5 segments tween 0 to 4
            // over 1.5 seconds, and each tick tints the segment at the truncated value.
            TweenFactory.Tween("Map Path", 0, _childCount - 1, _childCount * 0.3f, TweenScaleFunctions.UnscaleTime, t =>
            {
                _childs[(int)t.CurrentValue].color = new Color(1, 1, 0.4f, 1);
            }, t2 =>
            {
                // Once the path is done, the next map shows its icon and pointer before the scene
                // loads.
                NextMap.GetComponent<Image>().overrideSprite = LevelIcons.Where(x => x.name == _nextLevelData.Icon).First();
                NextMapCurrentPointerText.text = _nextLevelData.Index.ToString();
                NextMapCurrentPointer.active = true;
                WaitAndLoad(_nextLevelData.SceneName);
            });

        }
    }

    private void WaitAndLoad(String _next_level)
    {
        // The tween is used only as a 3 second pause so the map stays visible before the next
        // scene loads.
        TweenFactory.Tween("Map prepair to load", 0f, 1f, 3f, TweenScaleFunctions.UnscaleTime, null, t =>
        {
            BeltaFen.GUI.Game.Instance.LoadScene(_next_level);
        });
    }


}

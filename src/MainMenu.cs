/*
 * Runs the main menu. Awake loads the save slot and shows the score. It marks the map that holds
 * the next level to play, which is the unlocked level plus one, and wires the Facebook link toggle
 * to AuthManager. Start restores volume, vibration and score-button state from the save, applies
 * the volumes to the mixer and scrolls to the active map. Settings changes are written to DataSlot
 * and saved right away, dialogs switch through the Animator's State integer, and scenes load
 * asynchronously behind a loader dialog.
 */
using DigitalRuby.Tween;
using BeltaFen;
using BeltaFen.App;
using BeltaFen.GUI;
using BeltaFen.PlayFab;
using BeltaFen.PlayFab.Auth.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Slider SoundSlider;
    public Slider MusicSlider;
    public Toggle Vibration;
    public Toggle FBLInk;
    public AudioMixer AudioMixer;
    public GameObject MapElements;
    public GameObject LoaderDialog;
    public Image Loader;

    private AudioSource ClickSound;
    private Animator Animator;
    public ScrollRect ScrollRect;

    public TextMeshProUGUI GlobalScore;

    private GameObject ActiveMap;
    public Button ScoreBtn;
    public GameObject Leaderboard;

    void Awake()
    {

        ClickSound = gameObject.transform.Find("Click Sound").gameObject.GetComponent<AudioSource>();
        Animator = gameObject.GetComponent<Animator>();

        // The slot must be loaded before any DataSlot.Current() call below or in Start.
        DataSlot.Load();

        GlobalScore.text = "Score: " + DataSlot.Current().Score;

        Sprite[] LevelIcons = Resources.LoadAll<Sprite>("map");

        int _map = 0;
        // Unlocked level plus one is the next level to play. If UnlockLevel is 4, level 5 is
        // marked.
        int current_level = DataSlot.Current().UnlockLevel + 1;

        for (int i = 0; i < MapElements.transform.childCount; i++)
        {
            if (MapElements.transform.GetChild(i).name.Contains("Map"))
            {

                // Leading M, a, p and space characters are trimmed, so "Map 2" parses as 2.
                _map = int.Parse(MapElements.transform.GetChild(i).name.TrimStart(new char[] { 'M', 'a', 'p', ' ' }));
                MapElements.transform.GetChild(i).GetComponent<Image>().overrideSprite = LevelIcons.Where(t => t.name == LevelDB.GetIconForMap(_map, current_level).Icon).First();

                LevelDBStruct _active_level = null;

                // Only the element holding the next level becomes ActiveMap, and Start scrolls to
                // it.
                if ((_active_level = LevelDB.LevelIsOnMap(_map, current_level)) != null)
                {
                    ActiveMap = MapElements.transform.GetChild(i).gameObject;
                    MapElements.transform.GetChild(i).Find("Current Level").gameObject.active = true;
                    MapElements.transform.GetChild(i).Find("Current Level").Find("Text").GetComponent<TextMeshProUGUI>().text = _active_level.Index.ToString();
                }

                // Here every child of a completed map is tinted, not only those named "Image", so
                // each child needs an Image component.
                if (LevelDB.GetIconForMap(_map, current_level).CompletedMap)
                {
                    for (int x = 0; x < MapElements.transform.GetChild(i).transform.childCount; x++)
                    {
                        MapElements.transform.GetChild(i).transform.GetChild(x).GetComponent<Image>().color = new Color(1, 1, 0.4f, 1);
                    }
                }

            }
        }

        // The toggle starts on if the link key is stored in PlayerPrefs. This is set before the
        // listener is added, so it triggers no request.
        FBLInk.isOn = PlayerPrefs.HasKey("link_provider_facebook");

        // A failed request turns the toggle back without notifying, so it starts no other Link or
        // Unlink request.
        FBLInk.onValueChanged.AddListener(status =>
        {
            // The loader dialog stays open until AuthManager answers through one of the callbacks.
            LoaderDialog.active = true;
            if (status.Equals(true))
            {
                AuthManager.Instance.Link("Facebook", () =>
                {
                    LoaderDialog.active = false;
                    // The toggle already reads true here, so the assignment changes nothing and
                    // raises no event.
                    FBLInk.isOn = true;
                }, o =>
                {
                    FBLInk.SetIsOnWithoutNotify(false);
                    LoaderDialog.active = false;
                });
            }
            else
            {
                AuthManager.Instance.Unlink("Facebook", () =>
                {
                    FBLInk.isOn = false;
                    LoaderDialog.active = false;
                }, o =>
                {
                    FBLInk.SetIsOnWithoutNotify(true);
                    LoaderDialog.active = false;
                });
            }
        });



    }

    // Use this for initialization
    void Start()
    {
        // Slider values come from the save, and the two calls below push them to the mixer and
        // save again.
        MusicSlider.value = DataSlot.Current().MusicVol;
        SoundSlider.value = DataSlot.Current().SoundVol;

        Vibration.isOn = DataSlot.Current().Vibration;

        OnMusicChange();
        OnSoundChange();

        // Logged in before this menu was loaded (AuthManager survives scene loads).
        ScoreBtn.interactable = AuthManager.Instance.IsLogged;

        // If login completes while the menu is open, this enables the score button as well.
        AuthManager.Instance.Events.Add(AuthManagerEventsEnum.USER_IS_LOGGED, () =>
        {
            ScoreBtn.interactable = true;
        });

        AuthManager.Instance.Events.Add(AuthManagerEventsEnum.ERROR, () =>
        {
            Debug.Log("Auth Error:" + AuthManager.Instance.LastException.Message);
        });

        // ActiveMap stays null when no map element holds the next level, and then the view is not
        // moved.
        if (ActiveMap != null)
        {
            ScrollRect.content.localPosition = ScrollRect.GetSnapToPositionToBringChildIntoView(ActiveMap.GetComponent<RectTransform>());
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayClickSound()
    {
        ClickSound.Play();
    }

    public void ActiveSettingDialog(bool active)
    {
        if (active)
        {
            // States 1 and 2 open and close the settings dialog, and states 3 and 4 do the same
            // for the map dialog.
            Animator.SetInteger("State", 1);
        }
        else
        {
            Animator.SetInteger("State", 2);
        }
    }

    public void ActiveMapDialog(bool active)
    {
        if (active)
        {
            Animator.SetInteger("State", 3);
        }
        else
        {
            Animator.SetInteger("State", 4);
        }
    }

    public void OnSoundChange()
    {
        // Converts the linear 0-1 slider to decibels: 0.5 gives about -6 dB; a value of 0 gives
        // negative infinity.
        AudioMixer.SetFloat("Sound", Mathf.Log10(SoundSlider.value) * 20);
        // One slider sets both the Sound and UI mixer groups to the same level.
        AudioMixer.SetFloat("UI", Mathf.Log10(SoundSlider.value) * 20);
        // Every slider change is saved at once, including the calls made from Start.
        DataSlot.Current().SoundVol = SoundSlider.value;
        DataSlot.Save();
    }

    public void OnMusicChange()
    {
        AudioMixer.SetFloat("Music", Mathf.Log10(MusicSlider.value) * 20);
        DataSlot.Current().MusicVol = MusicSlider.value;
        DataSlot.Save();
    }

    public void EnableVibration(bool status)
    {
        if (status)
        {
            // Vibrates once as feedback only when vibration is switched on.
            Handheld.Vibrate();
        }
        DataSlot.Current().Vibration = status;
        DataSlot.Save();
    }

    public void EnableFBLink(bool status)
    {

    }

    public void ExitFromGame()
    {
        Application.Quit();
    }

    public void OpenLeaderboard(bool active)
    {
        Leaderboard.active = active;
    }

    public void LoadMap(int map)
    {
        // This returns the scene for the next level to play when that level lies on the given map.
        String _level = LevelDB.GetSceneNameByMap(map, DataSlot.Current().UnlockLevel + 1);

        if (!PlayerPrefs.HasKey("Tutorial"))
            _level = "Tutorial";

        if (_level == null)
        {
            return;
        }

        PlayClickSound();
        StartCoroutine(LevelCoroutine(_level));
    }

    public void LoadTutorial()
    {
        PlayClickSound();
        StartCoroutine(LevelCoroutine("Tutorial"));
    }

    private IEnumerator LevelCoroutine(string nomScene)
    {
        LoaderDialog.active = true;
        AsyncOperation async = SceneManager.LoadSceneAsync(nomScene);
        while (!async.isDone)
        {

            // LoadSceneAsync reports at most 0.9 until the scene activates, so dividing by 0.9
            // maps loading to a full bar. A progress of 0.45 fills half.
            Loader.fillAmount = async.progress / 0.9f;

            yield return null;
        }
    }

   
    
}

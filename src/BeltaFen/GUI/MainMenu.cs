/*
 * Keeps the HUD's icon buttons as an ordered list of MainMenuStruct entries and tracks the
 * selected one through their Active flags. Selecting goes through SetActive(icon, bool): it
 * records the previous choice, raises OnDeselected, clears every entry, marks the new one and
 * raises OnSelected, which Game uses to open the movement controls. UpdateWeaponIconNumbers and
 * UpdateWeaponNumbers read Team1Equipment to print each weapon's count and decide whether its
 * button can be pressed, with extra conditions for CATAPULT, S400, HOTPEPPER and TORTILLA.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using BeltaFen.App;
using BeltaFen.App.Game;

namespace BeltaFen.GUI
{
    public class MainMenu
    {
        /// <summary>
        /// Raised with the new icon name after its entry is marked active.
        /// </summary>
        public Action<string> OnSelected;
        /// <summary>
        /// Raised with the previous icon name, which is null when nothing was active.
        /// </summary>
        public Action<string> OnDeselected;

        /// <summary>
        /// Set by SetActive from the entry that was active on entry; Game also clears it.
        /// </summary>
        public string LastSelectedIcon;
        public string DefaultIcon = string.Empty;

        /// <summary>
        /// Filled by Game.Awake. Lookups return the first match, so names should be unique.
        /// </summary>
        public List<MainMenuStruct> _MainMenu = new List<MainMenuStruct>();

        /// <summary>
        /// Values of the HUD animator's "Icons" integer: 3 hides every icon.
        /// </summary>
        public enum IconsType
        {
            UNSELECT = 3
        }

        public MainMenu() { }

        public void Add(MainMenuStruct _m)
        {
            _MainMenu.Add(_m);
        }

        /// <summary>
        /// Linear search for the first exact name match; returns null when no entry matches.
        /// </summary>
        public MainMenuStruct GetByName(string name)
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
                if (_MainMenu[count_every_menu].Icon == name)
                    return _MainMenu[count_every_menu];

            return null;
        }

        /// <summary>
        /// Returns the first entry with Active set, or null when none is set.
        /// </summary>
        public MainMenuStruct GetActive()
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
                if (_MainMenu[count_every_menu].Active)
                    return _MainMenu[count_every_menu];

            return null;
        }

        /// <summary>
        /// Sets Active on every entry with this name and clears it on all others, with no animation
        /// and no events; an unknown name leaves nothing active.
        /// </summary>
        public void SetActive(string name)
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
                if (_MainMenu[count_every_menu].Icon == name)
                    _MainMenu[count_every_menu].Active = true;
                else
                    _MainMenu[count_every_menu].Active = false;
        }

        /// <summary>
        /// The try/catch covers the case where nothing is active: GetActive returns null, and
        /// LastSelectedIcon is cleared, so a name left from before a deselection does not block it.
        /// </summary>
        public void SetActive(string icon, bool disable_animation)
        {
            try
            {
                LastSelectedIcon = this.GetActive().Icon;
            }
            catch (Exception) { LastSelectedIcon = null; }

            // Manual camera dragging is turned off whenever Move is requested, even if Move is
            // already active and the method returns below.
            if (icon == "Move")
                Camera2D.EnableManualDrag = false;

            // Choosing the icon that is already active raises no events and plays no animation.
            if (LastSelectedIcon == icon)
                return;

            if (OnDeselected != null)
                OnDeselected(LastSelectedIcon);

            this.DeselectAll();

            this.SetActive(icon);
            // icon must name a registered entry, because s is used below without a null check.
            MainMenuStruct s = this.GetByName(icon);

            // Game.SelectIcon passes true, so HUD clicks skip the Selected animation here.
            if (!disable_animation)
                s.Animator.SetBool("Selected", true);

            if (OnSelected != null)
                OnSelected(s.Icon);
        }

        /// <summary>
        /// Clears Active and the Selected animator bool on every entry, Move included, and raises
        /// no events.
        /// </summary>
        public void DeselectAll()
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
            {
                _MainMenu[count_every_menu].Active = false;
                _MainMenu[count_every_menu].Animator.SetBool("Selected", false);
            }
        }

        /// <summary>
        /// Disables every entry except _icon: clears Active and Selected, fires the "Disabled"
        /// trigger and blocks the button, and leaves _icon untouched. UpdateWeaponIconNumbers or
        /// UpdateWeaponNumbers can enable buttons again.
        /// </summary>
        public void DisableAllExcept(string _icon)
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
            {
                if (_MainMenu[count_every_menu].Icon == _icon)
                    continue;

                _MainMenu[count_every_menu].Active = false;
                _MainMenu[count_every_menu].Animator.SetBool("Selected", false);
                _MainMenu[count_every_menu].Animator.SetTrigger("Disabled");
                _MainMenu[count_every_menu].Button.interactable = false;
            }
        }

        /// <summary>
        /// Move is always made clickable. Every other entry is looked up in Team1Equipment by icon
        /// name: a missing weapon or Amount 0 disables it, and otherwise the count is printed and
        /// enabling may depend on one more condition per icon.
        /// </summary>
        public void UpdateWeaponIconNumbers()
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
            {
                if (_MainMenu[count_every_menu].Icon == "Move")
                {
                    _MainMenu[count_every_menu].Button.interactable = true;
                    continue;
                }

                Weapon w = PlayersTurnBasedController.Team1Equipment.Get(_MainMenu[count_every_menu].Icon);

                // The catapult is only re-enabled while CatapultPosition has no children; with
                // Amount 2 and one child present, the button keeps its previous state and shows 2.
                if (_MainMenu[count_every_menu].Icon == "CATAPULT")
                {
                    if (w != null)
                    {
                        if (w.Amount == 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                        else if ( GameCircle.CatapultPosition.transform.childCount == 0 )
                            _MainMenu[count_every_menu].Button.interactable = true;

                        _MainMenu[count_every_menu].Text.text = w.Amount.ToString();
                    }
                    else if (w == null)
                        _MainMenu[count_every_menu].Button.interactable = false;
                    continue;
                }

                // The S400 is only re-enabled while the S400 object is inactive; while it is
                // active, the button keeps its previous state.
                if (_MainMenu[count_every_menu].Icon == "S400")
                {
                    if (w != null)
                    {
                        if (w.Amount == 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                        else if ( !GameCircle.S400.active )
                            _MainMenu[count_every_menu].Button.interactable = true;

                        _MainMenu[count_every_menu].Text.text = w.Amount.ToString();
                    }
                    else if (w == null)
                        _MainMenu[count_every_menu].Button.interactable = false;
                    continue;
                }

                // hotpeper
                if (_MainMenu[count_every_menu].Icon == "HOTPEPPER")
                {
                    // Hot pepper is enabled by count, then forced off while the first Team2
                    // player's CPU still has SkipTurn above 0; SkipTurn 1 disables it even with
                    // Amount 3.
                    if (w != null)
                    {
                        if (w.Amount == 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                        else 
                            _MainMenu[count_every_menu].Button.interactable = true;

                        _MainMenu[count_every_menu].Text.text = w.Amount.ToString();

                        if(PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Components.CPU.SkipTurn > 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                    }
                    else if (w == null)
                        _MainMenu[count_every_menu].Button.interactable = false;
                    continue;
                }

                // tortilla
                if (_MainMenu[count_every_menu].Icon == "TORTILLA")
                {
                    // Tortilla follows the same rule as hot pepper: enabled by count, then blocked
                    // while the first Team2 player's SkipTurn is above 0.
                    if (w != null)
                    {
                        if (w.Amount == 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                        else
                            _MainMenu[count_every_menu].Button.interactable = true;

                        _MainMenu[count_every_menu].Text.text = w.Amount.ToString();

                        if (PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Components.CPU.SkipTurn > 0)
                            _MainMenu[count_every_menu].Button.interactable = false;
                    }
                    else if (w == null)
                        _MainMenu[count_every_menu].Button.interactable = false;
                    continue;
                }

                // Any other weapon is enabled exactly when it exists and its Amount is not 0.
                if (w != null)
                {
                    if (w.Amount == 0)
                        _MainMenu[count_every_menu].Button.interactable = false;
                    else 
                        _MainMenu[count_every_menu].Button.interactable = true;

                    _MainMenu[count_every_menu].Text.text = w.Amount.ToString();
                }
                else if (w == null)
                    _MainMenu[count_every_menu].Button.interactable = false;
            }
        }
        
        /// <summary>
        /// A lighter refresh that prints counts and only turns buttons on, never off. Only BAZOOKA,
        /// BOMB and CLUSTERBOMB are re-enabled, and only when disabled with Amount above 0; weapons
        /// missing from Team1Equipment keep their old label.
        /// </summary>
        public void UpdateWeaponNumbers()
        {
            for (int count_every_menu = 0; count_every_menu < _MainMenu.Count; count_every_menu++)
            {
                if (_MainMenu[count_every_menu].Icon == "Move")
                    continue;

                Weapon w = PlayersTurnBasedController.Team1Equipment.Get(_MainMenu[count_every_menu].Icon);

                if (w != null)
                {
                    string[] projectiles = new string[] {
                        WeaponDefine.BAZOOKA.ToString(),
                        WeaponDefine.BOMB.ToString(),
                        WeaponDefine.CLUSTERBOMB.ToString()
                    };

                    // The weapon's Name is compared as a string against the WeaponDefine names in
                    // the array.
                    if (projectiles.Contains(w.Name.ToString()) && !_MainMenu[count_every_menu].Button.interactable && w.Amount > 0)
                        _MainMenu[count_every_menu].Button.interactable = true;

                    _MainMenu[count_every_menu].Text.text = w.Amount.ToString();
                }
            }
        }
    }

    /// <summary>
    /// One HUD button. Icon is the name used for lookups and for Team1Equipment.Get, Text is the
    /// count label (null for Move), and Active is the selection flag that MainMenu keeps.
    /// </summary>
    public class MainMenuStruct
    {
        public string Icon;
        public Button Button;
        public Text Text;
        public Animator Animator;
        public bool Active;
    }
}

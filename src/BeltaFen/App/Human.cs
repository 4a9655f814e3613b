/*
 * Handles a human-controlled player: it turns UI commands into weapon selection, firing and
 * healing, tracks whether the character stands on ground, and plays the start and end of its turn.
 * Weapon stock lives in the first team's equipment, and the SelectedWeapon getter falls back to
 * PEACH once the chosen weapon's amount is 0. SELECT_WEAPON either uses an instant item at once,
 * or stores an aimable weapon and shows the aim, so that a later FIRE command can pass the
 * velocity that Shoot gives to a pooled bullet. Several commands act on the controller's current
 * player rather than on this instance.
 */
using UnityEngine;
using DigitalRuby.Tween;

namespace BeltaFen.App
{

    public class Human : Players
    {
        /// <summary>
        /// The commands are split across the two SendCMD overloads. CLICK, AIM, CANCEL_AIM and CURE
        /// take no value, while SELECT_WEAPON and FIRE need one; a command sent to the other
        /// overload matches no case and does nothing.
        /// </summary>
        public enum HumanCommands
        {
            CANCEL_AIM,
            AIM,
            FIRE,
            SELECT_WEAPON,
            CLICK,
            CURE
        }

        /// <summary>
        /// If unset, Update skips the ground test and OnGround keeps its last value, which starts
        /// as false.
        /// </summary>
        public Transform GroundPoint;
        protected GameObject NameHolder, ActiveIndicator, ClickIndicator;
        protected Animator ActiveIndicatorAnimator;
        protected SpriteRenderer Shadow;
        /// <summary>
        /// Backing field, read through SelectedWeapon, which may overwrite it with PEACH.
        /// </summary>
        private WeaponDefine SelectedWeaponFlag;
        private bool OnGround = false;
        private GameObject AimObject;

        private bool SayHi = false;

        public WeaponDefine SelectedWeapon
        {
            get
            {
                // Reading the property writes PEACH back once stock is 0, so the earlier choice
                // stays replaced even if stock is added later.
                if (Game.PlayersTurnBasedController.Team1Equipment.Get(SelectedWeaponFlag).Amount == 0)
                {
                    SelectedWeaponFlag = WeaponDefine.PEACH;
                }
                return SelectedWeaponFlag;
            }

            set
            {
                this.SelectedWeaponFlag = value;
            }
        }

        private void Awake()
        {
            base.Awake();
            // Awake expects a GUI child holding Name, Active Player (with an Indicator animator)
            // and Player_Press, plus Shadow and Aim children. Find returns null for a missing
            // child, and the access that follows throws.
            NameHolder = this.gameObject.transform.Find("GUI").Find("Name").gameObject;
            ActiveIndicator = this.gameObject.transform.Find("GUI").Find("Active Player").gameObject;
            ActiveIndicatorAnimator = ActiveIndicator.transform.Find("Indicator").GetComponent<Animator>();
            ClickIndicator = this.gameObject.transform.Find("GUI").Find("Player_Press").gameObject;
            NameHolder.GetComponent<TMPro.TextMeshPro>().text = Name;
            Shadow = gameObject.transform.Find("Shadow").GetComponent<SpriteRenderer>();
            AimObject = this.gameObject.transform.Find("Aim").gameObject;
        }

        protected void Update()
        {
            base.Update();
            if (GroundPoint)
            {
                // OverlapArea tests the box spanned by the character's position and GroundPoint
                // against layer mask 256. The shadow is fully opaque when a collider is found and
                // fully transparent otherwise.
                if (Physics2D.OverlapArea(transform.position, GroundPoint.position, 256))
                {
                    OnGround = true;
                    Shadow.color = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    Shadow.color = new Color(1f, 1f, 1f, 0f);
                    OnGround = false;
                }
            }
        }

        public bool IsGrounded()
        {
            return OnGround;
        }

        public void SendCMD(HumanCommands _cmd)
        {
            switch (_cmd)
            {
                case HumanCommands.CLICK:
                    // Swaps the active-turn indicator for the click indicator.
                    this.ClickIndicator.active = true;
                    this.ActiveIndicator.active = false;
                    break;
                case HumanCommands.AIM:
                    this.ActiveIndicator.active = false;
                    // Reads SelectedWeapon, so a weapon with no stock becomes PEACH here and only
                    // the PEACH menu entry stays enabled.
                    GUI.Game.MainMenu.DisableAllExcept(SelectedWeapon.ToString());
                    break;
                case HumanCommands.CANCEL_AIM:
                    // Hides the aim of the controller's current player, which need not be this
                    // instance.
                    Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                    break;
                case HumanCommands.CURE:
                    // Goes through SetHealth, so the energy bar animates up to full.
                    SetHealth(100);
                    break;
            }
        }

        public void SendCMD(HumanCommands _cmd, object _value)
        {
            switch (_cmd)
            {
                case HumanCommands.SELECT_WEAPON:
                    // With no active menu entry the selection is ignored, and the active indicator
                    // keeps its state.
                    if (GUI.Game.MainMenu.GetActive() == null) return;
                    // Enum.Parse throws ArgumentException when the value's text is not a
                    // WeaponDefine name.
                    switch ((WeaponDefine)System.Enum.Parse(typeof(WeaponDefine), _value.ToString()))
                    {
                        // The five cases before default take effect at once and need no FIRE. Each
                        // clears the menu, resets the icon animator, disables camera drag, starts
                        // its effect, calls Decrease with true and hides the aim.
                        case WeaponDefine.MADDONKEY:
                            GUI.Game.MainMenu.DeselectAll();
                            GUI.Game.MainMenu.DisableAllExcept(string.Empty);
                            GUI.Game.Instance.Animator.SetInteger("Icons", (int)GUI.MainMenu.IconsType.UNSELECT);
                            Camera2D.EnableManualDrag = false;
                            Game.MexicanController.Instance.ReleaseTheDonkey();
                            Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.MADDONKEY, true);
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                            break;
                        case WeaponDefine.CATAPULT:
                            GUI.Game.MainMenu.DeselectAll();
                            GUI.Game.MainMenu.DisableAllExcept(string.Empty);
                            GUI.Game.Instance.Animator.SetInteger("Icons", (int)GUI.MainMenu.IconsType.UNSELECT);
                            Camera2D.EnableManualDrag = false;
                            Game.GameCircle.Instance.AddCatapult();
                            Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.CATAPULT, true);
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                            break;
                        case WeaponDefine.S400:
                            GUI.Game.MainMenu.DeselectAll();
                            GUI.Game.MainMenu.DisableAllExcept(string.Empty);
                            GUI.Game.Instance.Animator.SetInteger("Icons", (int)GUI.MainMenu.IconsType.UNSELECT);
                            Camera2D.EnableManualDrag = false;
                            Game.GameCircle.Instance.AddS400();
                            Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.S400, true);
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                            break;
                        case WeaponDefine.HOTPEPPER:
                            GUI.Game.MainMenu.DeselectAll();
                            GUI.Game.MainMenu.DisableAllExcept(string.Empty);
                            GUI.Game.Instance.Animator.SetInteger("Icons", (int)GUI.MainMenu.IconsType.UNSELECT);
                            GameObject HotPepper = ObjectPoolManager.Instance.Acquire("Bullet HotPepper", Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.Origin.transform.position, Quaternion.identity);
                            // Deactivating and then reactivating makes Unity run OnDisable and
                            // OnEnable on the pooled object, whatever state Acquire left it in.
                            HotPepper.active = false;
                            HotPepper.active = true;
                            Camera2D.EnableManualDrag = false;
                            Camera2D.Follow(HotPepper);
                            Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.HOTPEPPER, true);
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                            Say("Chili");
                            break;
                        case WeaponDefine.TORTILLA:
                            GUI.Game.MainMenu.DeselectAll();
                            GUI.Game.MainMenu.DisableAllExcept(string.Empty);
                            GUI.Game.Instance.Animator.SetInteger("Icons", (int)GUI.MainMenu.IconsType.UNSELECT);
                            GameObject Tortilla = ObjectPoolManager.Instance.Acquire("Bullet Tortila", Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.Origin.transform.position, Quaternion.identity);
                            Tortilla.active = false;
                            Tortilla.active = true;
                            Camera2D.EnableManualDrag = false;
                            Camera2D.Follow(Tortilla);
                            Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.TORTILLA, true);
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(false);
                            Say("Taco");
                            break;
                        default:
                            Camera2D.EnableManualDrag = false;
                            // Other weapons are stored on the current player's Human and the aim
                            // is shown; the shot waits for a FIRE command.
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Human.SelectedWeapon = (WeaponDefine)System.Enum.Parse(typeof(WeaponDefine), _value.ToString());
                            Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.SetActive(true);
                            break;
                    }
  
                    // Runs for every parsed weapon, instant or aimed.
                    this.ActiveIndicator.active = false;
                    break;
                case HumanCommands.FIRE:
                    // The value must be a boxed Vector2; any other type makes the unboxing cast
                    // throw.
                    Shoot((Vector2)_value);
                    break;
            }
        }

        public void OnTurnBegin()
        {
            // Moves the character to depth -1 for its turn, and OnTurnEnd moves it back to 1.
            this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, -1);
            Camera2D.ZoomIn(1f);
            Camera2D.EnableManualDrag = true;

            // Looks the Aim child up again if the reference cached in Awake has become null.
            if (AimObject == null)
            {
                AimObject = this.gameObject.transform.Find("Aim").gameObject;
                Debug.LogWarning("AimObject bug fix : " + AimObject);
            }

            // Points the virtual aim at this character's Aim child.
            Game.Players.Components.VirtualAimController.Instance.SetOrigin(AimObject);

            // The first turn always greets. Later turns speak half the time, choosing "Turn Begin
            // 1" to "Turn Begin 4", since the int Range excludes 5.
            if (!SayHi)
            {
                Say("Welcome");
                SayHi = true;
            } else
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                Say("Turn Begin " + UnityEngine.Random.Range(1, 5));
            }
            

            // Grows the name label's height from 0 to 1 over one second and shows the active
            // indicator when it is done.
            TweenFactory.Tween("Show_player_name", 0, 1, 1f, TweenScaleFunctions.CubicEaseOut,
               (t) => {
                   NameHolder.transform.localScale = new Vector3(1, t.CurrentValue, 1);
               },
               (t) => {
                   this.ActiveIndicator.active = true;
               });
        }

        public void OnTurnEnd()
        {
            gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 1);
            this.ActiveIndicator.active = false;

            // The reverse of the opening tween; the label's height shrinks to 0.
            TweenFactory.Tween("Hide_player_name", 1, 0, 1f, TweenScaleFunctions.CubicEaseOut,
                (t) => {
                    NameHolder.transform.localScale = new Vector3(1, t.CurrentValue, 1);
                },
                null);

        }

        public void Die()
        {
            // Asks the turn engine to pause 0.5 seconds before the turn ends, starts the death
            // animation and removes the player from the controller. The object is deactivated one
            // second later.
            Game.GameCircle.Instance.TurnBasedEngine.SetPauseBeforeTurnEnd(.5f);
            PlayerItem.Components.Animator.SetBool("Die", true);
            Game.PlayersTurnBasedController.Kill(PlayerItem);
            TweenFactory.Tween("Die_wait", 0, 1, 1, TweenScaleFunctions.Linear, null,
                (t) => {
                    gameObject.active = false;
                });
        }

        public void Shoot(Vector2 _velocity)
        {
            string BulletPoolName = string.Empty;
            bool IsSpecial = false;

            // PEACH never decreases stock and PINGPONG always passes false. For the others, the
            // second Decrease argument is true while the stored amount is at least the amount left.
            switch (SelectedWeapon.ToString())
            {
                // Also reached when the selected weapon has no stock left, because the getter
                // rewrites it to PEACH.
                case "PEACH":
                    BulletPoolName = "Bullet Peach";
                    break;
                case "PINGPONG":
                    BulletPoolName = "Bullet PingPong";
                    Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.PINGPONG, false);
                    break;
                case "BAZOOKA":
                    BulletPoolName = "Bullet Bazooka";
                    
                    // Example: with 3 bazookas in the saved arsenal and 3 in team equipment, 3 >=
                    // 3 passes true; once the equipment holds 5, 3 >= 5 fails and false is passed.
                    if (DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BAZOOKA).Amount >= Game.PlayersTurnBasedController.Team1Equipment.Get(WeaponDefine.BAZOOKA).Amount)
                    {
                        IsSpecial = true;
                    }
                    else
                    {
                        IsSpecial = false;
                    }
                    Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.BAZOOKA, IsSpecial);
                    break;
                case "BOMB":
                    BulletPoolName = "Bullet Bomb";
                    if (DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BOMB).Amount >= Game.PlayersTurnBasedController.Team1Equipment.Get(WeaponDefine.BOMB).Amount)
                    {
                        IsSpecial = true;
                    }
                    else
                    {
                        IsSpecial = false;
                    }
                    Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.BOMB, IsSpecial);
                    break;
                case "CLUSTERBOMB":
                    BulletPoolName = "Cluster Bomb";
                    if (DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.CLUSTERBOMB).Amount >= Game.PlayersTurnBasedController.Team1Equipment.Get(WeaponDefine.CLUSTERBOMB).Amount)
                    {
                        IsSpecial = true;
                    }
                    else
                    {
                        IsSpecial = false;
                    }
                    Game.PlayersTurnBasedController.Team1Equipment.Decrease(WeaponDefine.CLUSTERBOMB, IsSpecial);
                    break;
            }


            // A weapon name not handled in the switch leaves BulletPoolName empty.
            GameObject bulletGameObject = ObjectPoolManager.Instance.Acquire(BulletPoolName, Game.PlayersTurnBasedController.CurrentPlayer.Components.Aim.Origin.transform.position, Quaternion.identity);
            // Fire receives the FIRE velocity unchanged. The bullet starts at the current player's
            // aim origin, not at this character's own Aim child.
            bulletGameObject.transform.Find("Engine").GetComponent<Game.Props.Bullet>().Fire(_velocity);
            Camera2D.Follow(bulletGameObject);
        }
    }
}

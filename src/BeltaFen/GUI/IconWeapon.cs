namespace BeltaFen.GUI
{
    /// <summary>
    /// A HUD icon; the HUD class Game declares fields of this type (MoveIcon, WeaponIcons) but
    /// keeps its icons in MainMenu.
    /// </summary>
    public class IconWeapon
    {
    }
}

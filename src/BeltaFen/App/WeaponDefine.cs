namespace BeltaFen.App
{
    /// <summary>
    /// Weapon names; the HUD icons and the save slot use these names as strings.
    /// </summary>
    public enum WeaponDefine
    {
        PEACH,
        PINGPONG,
        BAZOOKA,
        BOMB,
        CLUSTERBOMB,
        CATAPULT,
        S400,
        HOTPEPPER,
        MADDONKEY,
        TORTILLA
    }
}

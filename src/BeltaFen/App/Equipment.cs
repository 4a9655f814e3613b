/*
 * Holds the player's weapon counts as Weapon entries and mirrors changes into the current data
 * slot's WeaponArsenal. The constructor seeds five default weapons and can merge the stored counts
 * into them. Add and Decrease change a count, can write it to the slot and save, and then raise
 * OnAddOrEdit, while AddWithoutEvent changes only the in-memory count. Both Get overloads do the
 * lookups the other methods rely on.
 */
using System;
using System.Collections.Generic;

namespace BeltaFen.App
{
    public class Equipment
    {
        /// <summary>
        /// Invoked at the end of every Add call that finds its weapon, and so by Decrease, but
        /// never by AddWithoutEvent.
        /// </summary>
        public Action OnAddOrEdit;

        public List<Weapon> Weapon = new List<Weapon>();

        public Equipment(bool _load_from_game_slot = false)
        {
            // PEACH starts at -1 while the other defaults start at 0; stored counts are added on
            // top of these values when loading.
            Weapon.Add(new Weapon() { Name = WeaponDefine.PEACH, Amount = -1 });
            Weapon.Add(new Weapon() { Name = WeaponDefine.PINGPONG, Amount = 0 });
            Weapon.Add(new Weapon() { Name = WeaponDefine.BAZOOKA, Amount = 0 });
            Weapon.Add(new Weapon() { Name = WeaponDefine.BOMB, Amount = 0 });
            Weapon.Add(new Weapon() { Name = WeaponDefine.CLUSTERBOMB, Amount = 0 });

            if (_load_from_game_slot)
            {
                // Each stored entry is added onto the entry with the same name. Find also sees
                // entries appended earlier in this loop, so a name repeated in the arsenal sums
                // into one entry. Example: a stored BOMB of 3 turns the default BOMB 0 into 3.
                for (int i = 0; i < DataSlot.Current().WeaponArsenal.Count; i++)
                {
                    Weapon _equipment = Weapon.Find(t => t.Name == DataSlot.Current().WeaponArsenal[i].Name);

                    if (_equipment != null)
                    {
                        _equipment.Amount += DataSlot.Current().WeaponArsenal[i].Amount;
                    }
                    else
                    {
                        Weapon.Add(new Weapon() { Name = DataSlot.Current().WeaponArsenal[i].Name, Amount = DataSlot.Current().WeaponArsenal[i].Amount });
                    }
                }
            }
        }

        /// <summary>
        /// With _increase, _amount is added to the current count; otherwise the count is set to it.
        /// A weapon not in the list returns before any save or event.
        /// </summary>
        public void Add(WeaponDefine _weapon, int _amount, bool _increase, bool _save)
        {
            Weapon _equipment = Get(_weapon);

            if (_equipment == null) { return; }

            if (_increase)
            {
                _equipment.Amount += _amount;
            }
            else
            {
                _equipment.Amount = _amount;
            }

            if (_save)
            {
                // CATAPULT, S400, HOTPEPPER, MADDONKEY and TORTILLA copy the new in-memory total
                // into the slot. BAZOOKA, BOMB and CLUSTERBOMB apply the same add-or-set to the
                // stored value instead. Other weapons write nothing here, though DataSlot.Save
                // still runs.
                switch (_weapon)
                {
                    case WeaponDefine.CATAPULT:                        
                        DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.CATAPULT).Amount = _equipment.Amount;
                        break;
                    case WeaponDefine.S400:                        
                        DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.S400).Amount = _equipment.Amount;
                        break;
                    case WeaponDefine.HOTPEPPER:
                        DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.HOTPEPPER).Amount = _equipment.Amount;
                        break;
                    case WeaponDefine.MADDONKEY:                        
                        DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.MADDONKEY).Amount = _equipment.Amount;
                        break;
                    case WeaponDefine.TORTILLA:
                        DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.TORTILLA).Amount = _equipment.Amount;
                        break;
                    case WeaponDefine.BAZOOKA:
                        if (_increase)
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BAZOOKA).Amount += _amount;
                        }
                        else
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BAZOOKA).Amount = _amount;
                        }
                        break;
                    case WeaponDefine.BOMB:
                        if (_increase)
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BOMB).Amount += _amount;
                        }
                        else
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.BOMB).Amount = _amount;
                        }
                        break;
                    case WeaponDefine.CLUSTERBOMB:
                        if (_increase)
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.CLUSTERBOMB).Amount += _amount;
                        }
                        else
                        {
                            DataSlot.Current().WeaponArsenal.Find(t => t.Name == WeaponDefine.CLUSTERBOMB).Amount = _amount;
                        }
                        break;
                }

                DataSlot.Save();
            }

            OnAddOrEdit();
        }

        /// <summary>
        /// Lowers the count by one and floors it at 0 (0 becomes -1, then 0). The result is passed
        /// to Add as a set, so saving and OnAddOrEdit follow the same path as a direct Add.
        /// </summary>
        public void Decrease(WeaponDefine _weapon, bool _save)
        {
            Weapon _equipment = Get(_weapon);
            _equipment.Amount--;

            if(_equipment.Amount < 0)
            {
                _equipment.Amount = 0;
            }

            Add(_equipment.Name, _equipment.Amount, false, _save);
        }

        /// <summary>
        /// Same add-or-set as Add, but nothing is written to the slot and OnAddOrEdit is not
        /// raised.
        /// </summary>
        public void AddWithoutEvent(WeaponDefine _weapon, int _amount, bool _increase, bool _save)
        {
            Weapon _equipment = Get(_weapon);

            if (_equipment == null) { return; }

            if (_increase)
            {
                _equipment.Amount += _amount;
            }
            else
            {
                _equipment.Amount = _amount;
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose Name equals the value, or null when
        /// none does.
        /// </summary>
        public Weapon Get(WeaponDefine _weapon_name)
        {
            for (int i = 0; i < Weapon.Count; i++)
            {
                if (Weapon[i].Name.Equals(_weapon_name))
                {
                    return Weapon[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the text of Name, so the string must spell the enum member exactly, with the
        /// same case. Returns null when nothing matches.
        /// </summary>
        public Weapon Get(string _weapon_name)
        {
            for (int i = 0; i < Weapon.Count; i++)
            {
                if (Weapon[i].Name.ToString() == _weapon_name)
                {
                    return Weapon[i];
                }
            }

            return null;
        }
    }
}

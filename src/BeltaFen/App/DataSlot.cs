/*
 * Keeps one player save record in a static field and persists it to PlayerPrefs as JSON, encrypted
 * with App.EncryptionKey. Load reads the record stored under the current slot index and slot
 * version. If that read fails or yields null, Load builds a default record and saves it. The coin
 * and green card methods change the in-memory record and save at once. Load must run before
 * Current or any of these methods, because the field starts out null.
 */
using System;
using System.Collections.Generic;
using BeltaFen.App.Tools;
using UnityEngine;

namespace BeltaFen.App
{
    [Serializable]
    public class DataSaveStruct
    {
        public string Username;
        public int Score;
        public int? Social_FB_User_ID = null;
        public int CurrentLevel;
        public int UnlockLevel;
        public int Coins;
        public int GreenCard;
        public float MusicVol;
        public float SoundVol;
        public bool Vibration = true;

        /// <summary>
        /// The initializer gives every new record an empty list, which GenerateDefaultSlot then
        /// fills.
        /// </summary>
        public List<Weapon> WeaponArsenal = new List<Weapon>();

    }

    [Serializable]
    public class Weapon
    {
        public WeaponDefine Name;
        public int Amount;
    }

    public class DataSlot
    {
        private static DataSaveStruct _CurrentDataSlot;
        /// <summary>
        /// This is part of the storage key, so changing it points Load at a different key and stops
        /// earlier saves from being read.
        /// </summary>
        private static string slot_version = "3";

        public DataSlot()
        {

        }

        public static DataSaveStruct Current()
        {
            return _CurrentDataSlot;
        }

        /// <summary>
        /// The first call stores 1 so that later calls and saves use the same slot.
        /// </summary>
        public static int GetCurrentIndex()
        {
            if (!PlayerPrefs.HasKey("current_slot"))
            {
                PlayerPrefs.SetInt("current_slot", 1);

                return 1;
            }

            return PlayerPrefs.GetInt("current_slot");
        }

        public static bool Save()
        {
            try
            {
                // The key is built as "slot_" + version + "_" + index, for example "slot_3_1" for
                // slot 1.
                PlayerPrefs.SetString("slot_"+ slot_version + "_" + GetCurrentIndex().ToString(), Cryptography.EncryptString(JsonUtility.ToJson(_CurrentDataSlot), App.EncryptionKey));
            }
            catch (Exception)
            { return false; }

            return true;
        }

        public static void Load()
        {
            try

            {

                // Reads the stored text, decrypts it with the shared key, and then parses the JSON
                // into the record.
                _CurrentDataSlot = JsonUtility.FromJson<DataSaveStruct>(Cryptography.DecryptString(PlayerPrefs.GetString("slot_" + slot_version + "_" + GetCurrentIndex().ToString()), App.EncryptionKey));

                if (_CurrentDataSlot == null)

                {

                    GenerateDefaultSlot();

                }

            }

            catch (Exception)

            {

                // Any failure, such as bad ciphertext or bad JSON, resets the record, and
                // GenerateDefaultSlot's Save then overwrites the stored slot.
                GenerateDefaultSlot();

            }
        }

        public static void CoinIncrease()
        {
            _CurrentDataSlot.Coins += 1;
            Save();
        }

        public static void CoinIncrease(int amount)
        {
            _CurrentDataSlot.Coins += amount;
            Save();
        }

        /// <summary>
        /// The balance is clamped at zero, so with 30 coins a decrease of 50 gives -20 and then 0.
        /// </summary>
        public static void CoinDecrease(int amount)
        {
            _CurrentDataSlot.Coins -= amount;
            if (_CurrentDataSlot.Coins < 0)
            {
                _CurrentDataSlot.Coins = 0;
            } 
            Save();
        }

        //--- Green Card

        public static void GreenCardIncrease(int amount)
        {
            _CurrentDataSlot.GreenCard += amount;
            Save();
        }

        /// <summary>
        /// The same zero clamp as CoinDecrease applies to the green card count.
        /// </summary>
        public static void GreenCardDecrease(int amount)
        {
            _CurrentDataSlot.GreenCard -= amount;
            if (_CurrentDataSlot.GreenCard < 0)
            {
                _CurrentDataSlot.GreenCard = 0;
            }
            Save();
        }


        /// <summary>
        /// Builds a fresh record starting at level 1 with zero currency, along with eight weapon
        /// entries that each have an Amount of 0.
        /// </summary>
        private static void GenerateDefaultSlot()
        {
            _CurrentDataSlot = new DataSaveStruct();
            _CurrentDataSlot.CurrentLevel = 1;
            _CurrentDataSlot.UnlockLevel = 0;
            _CurrentDataSlot.Score = 0;
            _CurrentDataSlot.Coins = 0;
            _CurrentDataSlot.MusicVol = 0.5968792f;
            _CurrentDataSlot.SoundVol = 1f;
            _CurrentDataSlot.Vibration = true;
            _CurrentDataSlot.Social_FB_User_ID = null;
            _CurrentDataSlot.Username = "Player";
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.BAZOOKA, Amount = 0});
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.BOMB, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.CLUSTERBOMB, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.CATAPULT, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.S400, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.HOTPEPPER, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.MADDONKEY, Amount = 0 });
            _CurrentDataSlot.WeaponArsenal.Add(new Weapon { Name = WeaponDefine.TORTILLA, Amount = 0 });
            // The save is written straight away, so the next Load reads this record instead of
            // falling back again.
            Save(); 
        }

    }
}

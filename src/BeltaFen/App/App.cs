/*
 * Wraps Unity's Application frame-rate, version and company-name settings in static members, and
 * holds the key DataSlot uses to encrypt and decrypt save data.
 */
using UnityEngine;

namespace BeltaFen.App
{
    public class App
    {
        public App()
        {

        }

        public static int TargetFPS

        {

            get

            {

                return Application.targetFrameRate;

            }

            set

            {

                Application.targetFrameRate = value;

            }

        }

        public static string GetVersion()
        {
            return Application.version;
        }

        public static string GetCompanyName()
        {
            return Application.companyName;
        }

        /// <summary>
        /// Both DataSlot.Save and DataSlot.Load pass this key, so changing it makes earlier saves
        /// fail to decrypt.
        /// </summary>
        public static string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
    }
}

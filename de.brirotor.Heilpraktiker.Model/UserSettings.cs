/*
 * Wraps the platform preferences store in typed static properties. Each getter returns a default
 * when nothing has been stored.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Storage;

namespace de.brirotor.Heilpraktiker.Model
{
    public static class UserSettings
    {

        public static bool FirstStart
        {
            set
            {
                Preferences.Set(nameof(FirstStart), value);
            }
            get
            {
                // A fresh install or a cleared store reads true.
                return Preferences.Get(nameof(FirstStart), true);
            }
        }

        public static bool VollversionGekauft
        {
            get
            {
                return Preferences.Get("VollversionGekauft", false);
            }
            set
            {
                Preferences.Set("VollversionGekauft", value);
            }
        }

        /// <summary>
        /// Prüfungsjahr des Benutzers; ohne Eintrag das laufende Jahr.
        /// </summary>
        public static int Jahr
        {
            // The default is computed at each read, so with no stored value it follows the current
            // year.
            get => Preferences.Get(nameof(Jahr), DateTime.Now.Year);
            set => Preferences.Set(nameof(Jahr), value);
        }

        public static string Bundesland
        {
            get => Preferences.Get(nameof(Bundesland), "");
            set => Preferences.Set(nameof(Bundesland), value);
        }

        public static void ClearAllData()
        {
            // Removes every stored key, so all properties above fall back to their defaults; the
            // exam database is not touched.
            Preferences.Clear();
        }
  
    }
}

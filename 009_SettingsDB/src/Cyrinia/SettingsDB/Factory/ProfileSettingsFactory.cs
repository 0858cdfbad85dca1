/*
 * Creates ProfileSettings objects from the Settings.Profile namespace: new ones from the isTemp
 * flag, ones loaded from a DataRow, and copies of an existing instance.
 */
using System;
using System.Data;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SettingsDB.Factory
{
    public class ProfileSettingsFactory : ISettingsFactory<ProfileSettings>
    {
        public ProfileSettings CreateSettings(bool isTemp)
        {
            return new ProfileSettings(isTemp);
        }

        /// <summary>
        /// Both parent-Guid overloads always throw a plain Exception, so only the three overloads
        /// without a Guid return a ProfileSettings.
        /// </summary>
        public ProfileSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public ProfileSettings CreateSettings(DataRow row)
        {
            return new ProfileSettings(row);
        }

        public ProfileSettings CreateSettings(ProfileSettings settings)
        {
            return new ProfileSettings(settings);
        }

        public ProfileSettings CreateSettings(ProfileSettings settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}

/*
 * Creates SessionSettings objects either new from an isTemp flag or loaded from a DataRow; every
 * other overload throws.
 */
using System;
using System.Data;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory
{
    public class SessionSettingsFactory : ISettingsFactory<SessionSettings>
    {
        public SessionSettings CreateSettings(bool isTemp)
        {
            return new SessionSettings(isTemp);
        }

        public SessionSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public SessionSettings CreateSettings(DataRow row)
        {
            return new SessionSettings(row);
        }

        /// <summary>
        /// Unlike the other factories shown, the copy overload throws too, so a SessionSettings
        /// cannot be copied through this factory.
        /// </summary>
        public SessionSettings CreateSettings(SessionSettings settings)
        {
            throw new Exception();
        }

        public SessionSettings CreateSettings(SessionSettings settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}

/*
 * Stores boolean settings as strings in the app's local settings container and exposes the ad-id
 * flag on top of them. A read returns the caller's default when the key is missing, when the
 * stored text does not parse as a bool, or when the access throws. A write that fails is logged
 * and otherwise ignored.
 */
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.CrossCuttingConcerns;
using Windows.Storage;

namespace ObleNex.Controllers
{
    internal class PersistentSettingsController : IPersistentSettingsController
    {
        const string k_disableAdId = "Lo_DisableAdId";


        /// <summary>
        /// Static, so every instance reads and writes the same container.
        /// </summary>
        static private ApplicationDataContainer s_localSettings = ApplicationData.Current.LocalSettings;

        public bool GetSettingBoolValue(string key, bool defaultValue)
        {
            try
            {
                bool result = defaultValue;
                var value = s_localSettings.Values[key];

                if (value == null)
                {
                    // the object value not yet set for the key, return the default value
                    return defaultValue;
                }

                // SetSettingBoolValue stores bool.ToString() text, which bool.TryParse accepts
                // when it is read back.
                if (bool.TryParse(value.ToString(), out result))
                {
                    // The value was parsed successfully, return it
                    return result;
                }
                else
                {
                    // If the value was set to something that couldn't be parsed, return the default value
                    return defaultValue;
                }
            }
            catch (System.Exception ex)
            {
                Instrumentation.LogException(ex, nameof(GetSettingBoolValue));
                return defaultValue;
            }
        }

        public void SetSettingBoolValue(string key, bool newValue)
        {
            try
            {
                // Stored as text rather than as a bool, so reads go through parsing.
                s_localSettings.Values[key] = newValue.ToString();
            }
            catch (System.Exception ex)
            {
                Instrumentation.LogException(ex, nameof(SetSettingBoolValue));
            }
        }

        public async Task<bool> WaitUntilReady()
        {
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// Reads as false until a value has been saved under k_disableAdId.
        /// </summary>
        public bool DisableAdId
        {
            get
            {
                return GetSettingBoolValue(k_disableAdId, false);
            }
            set
            {
                SetSettingBoolValue(k_disableAdId, value);
            }
        }
    }
}

using System;
#if WINDOWS
using Windows.Foundation.Metadata;
using Windows.System.Profile;
#endif

namespace CylaLia.Client.Net.Settings
{
    public class DeviceUniqueIDService
    {
        /// <summary>
        /// Returns a base64 string of the system ID for the publisher, falling back to the
        /// package-specific hardware token, or empty when neither type exists.
        /// </summary>
        public String GetDeviceID()
        {
#if !WINDOWS
            // Without the Windows SDK the persisted GUID of HardwareKey identifies the device.
            return HardwareKey.GetNewUniqueId();
#else
            var deviceID = string.Empty;

            if (ApiInformation.IsTypePresent("Windows.System.Profile.SystemIdentification"))
            {
                var id = SystemIdentification.GetSystemIdForPublisher();
                // A source of None means no usable ID, so the hardware token below is tried
                // instead.
                if (id.Source != SystemIdentificationSource.None)
                {
                    var idBuffer = id.Id;
                    var reader = Windows.Storage.Streams.DataReader.FromBuffer(idBuffer);
                    var bytes = new byte[idBuffer.Length];
                    reader.ReadBytes(bytes);

                    deviceID = Convert.ToBase64String(bytes);
                }
            }

            if (string.IsNullOrEmpty(deviceID))
            {
                if (ApiInformation.IsTypePresent("Windows.System.Profile.HardwareIdentification"))
                {
                    // Only reached when the first ID was unavailable or empty.
                    var token = HardwareIdentification.GetPackageSpecificToken(null);
                    var hardwareId = token.Id;
                    var reader = Windows.Storage.Streams.DataReader.FromBuffer(hardwareId);
                    var bytes = new byte[hardwareId.Length];
                    reader.ReadBytes(bytes);

                    deviceID = Convert.ToBase64String(bytes);
                }
            }
            return deviceID;
#endif
        }
    }
}

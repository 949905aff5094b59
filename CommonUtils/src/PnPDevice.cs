/*
 * Queries WMI once, on first access to Instance, for the hardware IDs of PnP entities whose
 * DeviceID matches the query's pattern, and keeps them in PnPDevices. IsPnPDeviceExists answers by
 * substring search over that cached list, so devices added later are seen only if PnPDevices is
 * reassigned.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace CommonUtils
{
    /// <summary>
    /// The thread-safe singleton PnPDevice class
    /// </summary>
    public class PnPDevice
    {
        private readonly static Lazy<PnPDevice> lazyInstance = new Lazy<PnPDevice>(() => new PnPDevice());

        /// <summary>
        /// The PnP device list
        /// </summary>
        public string[] PnPDevices { get; set; }

        /// <summary>
        /// The private singleton constructor
        /// </summary>
        PnPDevice()
        {
            PnPDevices = GetPnPDevices();
        }

        /// <summary>
        /// The Lazy singleton property
        /// </summary>
        public static PnPDevice Instance { get { return lazyInstance.Value; } }

        private string[] GetPnPDevices()
        {
            List<string> pnpDevices = new List<string>();
            // LIKE with % on both sides keeps entities whose DeviceID contains the pattern
            // anywhere.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT HardwareID FROM Win32_PnPEntity WHERE DeviceID LIKE '%VEN_8086%'"))
            using (ManagementObjectCollection devices = searcher.Get())
            {
                foreach (ManagementObject device in devices)
                {
                    using (device)
                    {
                        object obj = device.GetPropertyValue("HardwareID");
                        if (obj != null)
                        {
                            // HardwareID holds several IDs per device; each is added as its own
                            // entry, so one device can contribute several strings.
                            foreach (string hardwareId in (string[])obj)
                            {
                                pnpDevices.Add(hardwareId);
                            }
                        }
                    }
                }
            }

            return pnpDevices.ToArray();
        }

        /// <summary>
        /// Indicates whether the specified pnpDevice is existed in the host's pnp devices or not
        /// </summary>
        /// <param name="pnpDevice">The pnp device to be checked</param>
        /// <returns>True if exists, otherwise false</returns>
        public bool IsPnPDeviceExists(string pnpDevice)
        {
            foreach (string device in PnPDevices)
            {
                // Contains is ordinal and case-sensitive, so a fragment such as DEV_1234 matches
                // any stored ID that includes it.
                if (device.Contains(pnpDevice))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

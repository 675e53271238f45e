// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    /// <summary>
    /// One device of a category, as the system device enumerator lists it: its moniker, friendly
    /// name and device path. Where COM is absent there are no devices.
    /// </summary>
    public class DsDevice
    {
        private static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");

        public IMoniker Mon { get; private set; }
        public string Name { get; private set; }
        public string DevicePath { get; private set; }

        private DsDevice(IMoniker moniker)
        {
            Mon = moniker;
            Name = ReadProperty(moniker, "FriendlyName");
            DevicePath = ReadProperty(moniker, "DevicePath") ?? string.Empty;
        }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            List<DsDevice> devices = new List<DsDevice>();
            try
            {
                ICreateDevEnum devEnum = (ICreateDevEnum)Activator.CreateInstance(Type.GetTypeFromCLSID(SystemDeviceEnum, true));
                IEnumMoniker monikers;
                if (devEnum.CreateClassEnumerator(ref category, out monikers, 0) == 0 && monikers != null)
                {
                    IMoniker[] next = new IMoniker[1];
                    while (monikers.Next(1, next, IntPtr.Zero) == 0)
                    {
                        devices.Add(new DsDevice(next[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("DsDevice.GetDevicesOfCat: " + ex.Message);
            }
            return devices.ToArray();
        }

        private static string ReadProperty(IMoniker moniker, string propertyName)
        {
            Guid bagId = typeof(IPropertyBag).GUID;
            object bag;
            moniker.BindToStorage(null, null, ref bagId, out bag);
            object value;
            return ((IPropertyBag)bag).Read(propertyName, out value, IntPtr.Zero) == 0 ? value as string : null;
        }
    }
}

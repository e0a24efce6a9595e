/*
 * Reads the displays attached to the desktop through the Win32 EnumDisplayDevices and
 * EnumDisplaySettings calls and hands them to ShowSelfCheck subscribers, wrapped in one
 * SelfCheckInfo. Start raises the event once straight away, so handlers must be attached before
 * Start or they miss that first report. Later reports come from
 * SystemEvents.DisplaySettingsChanged. Each report enumerates the devices afresh, and nothing is
 * kept between reports. Each call to Start adds another handler, so calling it twice doubles every
 * later report.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CentralControlTransferLib.Command;
using Microsoft.Win32;

namespace SelviVex.Common
{
    /// <summary>
    /// Reports the attached displays (device name, resolution, refresh rate), read with Windows'
    /// display API, at once and whenever the display settings change.
    /// </summary>
    public class SelfCheckHelper
    {
        /// <summary>
        /// The Win32 ENUM_CURRENT_SETTINGS value: it asks EnumDisplaySettings for the mode now in
        /// use rather than for a mode by index.
        /// </summary>
        private const int EnumCurrentSettings = -1;
        /// <summary>
        /// The DISPLAY_DEVICE_ATTACHED_TO_DESKTOP bit of StateFlags; devices without it are left
        /// out of the report.
        /// </summary>
        private const int DisplayDeviceAttachedToDesktop = 0x1;

        /// <summary>
        /// Raised with a null-safe invoke, so with no subscriber a report is built and dropped.
        /// </summary>
        public event Action<SelfCheckInfo> ShowSelfCheck;

        public void Start()
        {
            // Sender and args are ignored, and any settings change gives a full fresh enumeration.
            SystemEvents.DisplaySettingsChanged += (sender, args) => OnShowSelfCheck();
            OnShowSelfCheck();
        }

        private void OnShowSelfCheck()
        {
            // GetDisplays always returns a list, which is empty when no attached display is found,
            // so Displays is never null.
            ShowSelfCheck?.Invoke(new SelfCheckInfo { Displays = GetDisplays() });
        }

        private static List<DisplayInfo> GetDisplays()
        {
            var displays = new List<DisplayInfo>();
            // The API needs cb set to the struct size, so it knows which layout the caller passes.
            var device = new DisplayDevice { cb = Marshal.SizeOf<DisplayDevice>() };
            // A null device name enumerates adapters by index until the call returns false. For
            // example, two attached adapters and one inactive one give true for indices 0 to 2 and
            // false at 3, and two entries are kept.
            for (uint i = 0; EnumDisplayDevices(null, i, ref device, 0); i++)
            {
                // A fresh DevMode for each device, with dmSize set as EnumDisplaySettings
                // requires.
                var mode = new DevMode { dmSize = (short)Marshal.SizeOf<DevMode>() };
                // The && short-circuits, so settings are queried only for attached devices. A
                // device whose settings call fails is skipped without notice.
                if ((device.StateFlags & DisplayDeviceAttachedToDesktop) != 0 && EnumDisplaySettings(device.DeviceName, EnumCurrentSettings, ref mode))
                {
                    // A mode of 1920 by 1080 at 60 Hz gives ResolutionRatio "1920x1080" and
                    // RefreshRate 60.
                    displays.Add(new DisplayInfo
                    {
                        DisplayDeviceName = device.DeviceName,
                        ResolutionRatio = $"{mode.dmPelsWidth}x{mode.dmPelsHeight}",
                        RefreshRate = mode.dmDisplayFrequency,
                    });
                }
                // The same struct is passed by ref for the next index, so its size field is set
                // again before each call.
                device.cb = Marshal.SizeOf<DisplayDevice>();
            }

            return displays;
        }

        /// <summary>
        /// CharSet.Unicode binds the W entry points, matching the Unicode layouts of the structs
        /// below.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DisplayDevice lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DevMode lpDevMode);

        /// <summary>
        /// Mirrors DISPLAY_DEVICEW. Field order and the fixed string lengths must match it, because
        /// Marshal.SizeOf of this struct is what goes into cb.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DisplayDevice
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// DEVMODEW, display form.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DevMode
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            /// <summary>
            /// Only width, height and frequency are read. Their offsets depend on every field
            /// above, so removing an unused one shifts them and changes dmSize.
            /// </summary>
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }
}

/*
 * Detects the running Windows version and pointer width from Environment.OSVersion and IntPtr.Size
 * and packages them in an immutable WinInfo. formatos turns the version back into a display name.
 */
using System;

// Miscellaneous class used for getting the system operating system.

namespace Ixviren.Classes
{
    public class WinInfo
    {
        public readonly Enums.WinType WindowsType;
        public readonly Enums.WinVersion WindowsVersion;

        /// <summary>
        /// Every WinVersion value has a name here, so the default branch covers only values cast
        /// from outside the enum.
        /// </summary>
        public string formatos(Enums.WinVersion x)
        {

            switch (x)
            {
                case Enums.WinVersion.Vista:
                    return "Microsoft Windows Vista";
                case Enums.WinVersion.WinXP:
                    return "Microsoft Windows XP";
                case Enums.WinVersion.Win2000:
                    return "Microsoft Windows 2000";
                case Enums.WinVersion.WinME:
                    return "Microsoft Windows ME";
                case Enums.WinVersion.WinNT4:
                    return "Microsoft Windows NT4";
                case Enums.WinVersion.Win98:
                    return "Microsoft Windows 98";
                case Enums.WinVersion.Win95:
                    return "Microsoft Windows 95";
                default:
                    return "ERROR: Getting operating system";
            }
        }

        public WinInfo(Enums.WinVersion windowsVersion, Enums.WinType windowsType)
        {
            this.WindowsVersion = windowsVersion;
            this.WindowsType = windowsType;
        }

        public static WinInfo GetWinInfo()
        {
            Enums.WinType winType;
            // IntPtr.Size reports the process's pointer width, so a 32-bit process on 64-bit
            // Windows is recorded as x86.
            if (IntPtr.Size == 4)
            {
                winType = Enums.WinType.x86;
            }
            else
            {
                winType = Enums.WinType.x64;
            }

            OperatingSystem os = Environment.OSVersion;
            switch (os.Platform)
            {
                case PlatformID.Win32NT:
                    // NT major 4 is NT4, 5.0 is 2000 and any other 5.x is XP. Every other major
                    // version, including 6 and later, is reported as Vista.
                    switch (os.Version.Major)
                    {
                        case 4:
                            return new WinInfo(Enums.WinVersion.WinNT4, winType);
                        case 5:
                            if (os.Version.Minor == 0)
                            {
                                return new WinInfo(Enums.WinVersion.Win2000, winType);
                            }
                            else
                            {
                                return new WinInfo(Enums.WinVersion.WinXP, winType);
                            }
                        default:
                            return new WinInfo(Enums.WinVersion.Vista, winType);
                    }
                case PlatformID.Win32Windows:
                    // The 9x line is told apart by minor version: 0 is 95, 10 is 98, and anything
                    // else, such as ME's 90, is ME.
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return new WinInfo(Enums.WinVersion.Win95, winType);
                        case 10:
                            return new WinInfo(Enums.WinVersion.Win98, winType);
                        default:
                            return new WinInfo(Enums.WinVersion.WinME, winType);
                    }
                // Any platform outside the NT and 9x families throws.
                default:
                    throw new NotSupportedException("Operating system not supported.");
            }
        }
    }

    /// <summary>
    /// A container for the two enums, holding no members of its own.
    /// </summary>
    public class Enums
    {
        public enum WinType
        {
            x86,
            x64
        }

        public enum WinVersion
        {
            Win95,
            Win98,
            WinME,
            WinNT4,
            Win2000,
            WinXP,
            Vista
        }
    }
}

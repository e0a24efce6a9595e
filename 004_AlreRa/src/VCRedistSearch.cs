using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace AlreRa
{
    internal class VCRedistSearch
    {
        /// <summary>
        /// 获取本机已安装的 VC 运行库版本名称
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetVCVersions()
        {
            // Results are produced lazily in three groups; each registry key is opened only when
            // enumeration reaches its group.
            foreach (var item in GetVCVersion2005_2013())
            {
                yield return item;
            }
            foreach (var item in GetVCVersion2012_2015())
            {
                yield return item;
            }
            foreach (var item in GetVCVersion20152019())
            {
                yield return item;
            }
        }

        /// <summary>
        /// 读取 SOFTWARE\Classes\Installer\Products 下已知 VC 运行库（2010、2012、2013、2015）的 ProductName
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetVCVersion2005_2013()
        {
            // These are packed product codes as used under Installer\Products, not braced GUIDs.
            // Registry key names ignore case, and so does the comparison with them.
            List<string> vcGuids = new List<string> { "1af2a8da7e60d0b429d7e6453b3d0182", "c1c4f01781cc94c4c8fb1542c0981a2a"/*2013 X86 X64 Redistributable - 12.0.30501.0*/ ,
                "67D6ECF5CD5FBA732B8B22BAC8DE1B4D","6E815EB96CCE9A53884E7857C57002F0", /*14.0.23026.0 Redistributable - x86,x64 2015*/
                "1926E8D15D0BCE53481466615F760A7F" /*11.0.61030.0 Redistributable - x86,x64 2012*/ ,
                "1D5E3C0FEDA1E123187686FED06E995A"
            /*10.0.40219.1 Redistributable - x86,x64 2010*/
            };
            using (RegistryKey installerRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Products", false))
            {
                if (installerRegKey == null)
                    yield break;

                // Only subkeys whose name is in the list and which have a non-empty ProductName
                // are reported; other runtimes are skipped.
                foreach (var item in installerRegKey.GetSubKeyNames())
                {
                    if (vcGuids.Contains(item, StringComparer.OrdinalIgnoreCase) && TryReadSubKey(installerRegKey, item, "ProductName", out string value))
                        yield return value;
                }
            }
        }

        private bool TryReadSubKey(RegistryKey key, string subKeyName, string readValueKey, out string value)
        {
            value = null;
            // Covers the null name passed when no matching 14.x dependency key exists.
            if (string.IsNullOrEmpty(subKeyName))
                return false;
            //获取子Key
            using (RegistryKey subKey = key.OpenSubKey(subKeyName, false))
            {
                if (subKey == null)
                    return false;
                //获取子key属性
                var temp = subKey.GetValue(readValueKey, "")?.ToString();
                if (string.IsNullOrEmpty(temp))
                    return false;
                value = temp;
                return true;

            }
        }

        /// <summary>
        /// 读取 SOFTWARE\Classes\Installer\Dependencies 下已知 VC Minimum Runtime 的 DisplayName
        /// {ca67548a-5ebe-413a-b50c-4b9ceb6d66c6} Microsoft Visual C++ 2013 Minimum Runtime - 12.0.30501
        /// {33d1fd90-4274-48a1-9bc1-97e33d9c2d6f} Microsoft Visual C++ 2013 Minimum Runtime - 12.0.40660
        /// {050d4fc8-5d48-4b8f-8972-47c82c46020f} Microsoft Visual C++ 2015-2019 Minimum Runtime - 14.28.29325
        /// {f65db027-aff3-4070-886a-0d87064aabb1} Microsoft Visual C++ 2013 Minimum Runtime - 12.0.30501
        /// {d992c12e-cab2-426f-bde3-fb8c53950b0d} Microsoft Visual C++ 2013 Minimum Runtime - 12.0.40660
        /// {e2803110-78b3-4664-a479-3611a381656a} Microsoft Visual C++ 2015-2019 Minimum Runtime - 14.28.29325
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetVCVersion2012_2015()
        {
            // Braced GUID keys under Installer\Dependencies; the same runtime may also be reported
            // by the 14.x prefix search below.
            List<string> vcGuids = new List<string> { "{ca67548a-5ebe-413a-b50c-4b9ceb6d66c6}",
                "{33d1fd90-4274-48a1-9bc1-97e33d9c2d6f}"/*Microsoft Visual C++ 2013 Minimum Runtime - 12.0.40660*/ ,
                "{050d4fc8-5d48-4b8f-8972-47c82c46020f}","{f65db027-aff3-4070-886a-0d87064aabb1}",
                "{d992c12e-cab2-426f-bde3-fb8c53950b0d}","{e2803110-78b3-4664-a479-3611a381656a}"
            };
            using (RegistryKey installerRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies", false))
            {
                if (installerRegKey == null)
                    yield break;

                foreach (var item in installerRegKey.GetSubKeyNames())
                {
                    if (vcGuids.Contains(item, StringComparer.OrdinalIgnoreCase) && TryReadSubKey(installerRegKey, item, "DisplayName", out string value))
                        yield return value;
                }
            }
        }

        /// <summary>
        /// 读取 SOFTWARE\Classes\Installer\Dependencies 下最新的 VC 14.x x64 与 x86 运行库的 DisplayName
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetVCVersion20152019()
        {
            using (RegistryKey installerRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies", false))
            {
                if (installerRegKey == null)
                    yield break;
                var items = installerRegKey.GetSubKeyNames();
                // Ordering is ordinal string order, not numeric version order, so "14.9" would
                // sort above "14.28"; only one x64 and one x86 entry are reported.
                string name64 = items.Where(m => m.StartsWith("VC,redist.x64,amd64,14"))
                    .OrderByDescending(m => m)
                    .FirstOrDefault();
                string name32 = items.Where(m => m.StartsWith("VC,redist.x86,x86,14"))
                    .OrderByDescending(m => m)
                    .FirstOrDefault();
                // x64 is yielded before x86; either is skipped when its name is null or the key
                // has no DisplayName.
                if (TryReadSubKey(installerRegKey, name64, "DisplayName", out string value64))
                    yield return value64;
                if (TryReadSubKey(installerRegKey, name32, "DisplayName", out string value32))
                    yield return value32;
            }
        }
    }
}

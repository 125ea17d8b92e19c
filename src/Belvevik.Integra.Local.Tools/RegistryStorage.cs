/*
 * Stores and reads string values under HKEY_LOCAL_MACHINE through the 32-bit registry view, and
 * exposes both operations to COM. Salvar writes only into an existing subkey and reports any
 * failure as false. Ler returns an empty string when the subkey or value is absent.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Belvevik.Integra.Local.Tools
{
    public interface IRegistryStorage
    {
        bool Salvar(string subKeyPath, string keyName, string keyValue);
        string Ler(string subKeyPath, string keyName);
    }

    [Guid("E7560E86-7DD4-4582-8EC3-A196D729A1A3")]
    [ProgId("Belvevik.Integra.Local.Tools.RegistryStorage")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IRegistryStorage))]
    [ComVisible(true)]
    public class RegistryStorage : IRegistryStorage
    {
        [ComVisible(true)]
        public bool Salvar(string subKeyPath, string keyName, string keyValue)
        {
            try
            {
                // Registry32 fixes the 32-bit view, so a 64-bit process on 64-bit Windows uses the
                // same WOW6432Node location that a 32-bit client uses.
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // The subkey is opened writable but never created, so a missing path returns
                    // false.
                    using (var subKey = localMachine.OpenSubKey(subKeyPath, true))
                    {
                        if (subKey == null)
                            return false;
                        // Passing a string stores a REG_SZ value and replaces any existing value
                        // with the same name.
                        subKey.SetValue(keyName, keyValue);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [ComVisible(true)]
        public string Ler(string subKeyPath, string keyName)
        {
            // Unlike Salvar, this method does not catch errors such as denied access, so they
            // reach the caller.
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var subKey = localMachine.OpenSubKey(subKeyPath, false))
                {
                    if (subKey == null)
                        return string.Empty;
                    // Non-string values come back through ToString, so a DWORD of 5 reads as "5".
                    return subKey.GetValue(keyName, string.Empty).ToString();
                }
            }
        }
    }
}

/*
 * The rest of ConfigurationSectionOnRegistry: opening a section over a registry key under the
 * current user, and reading and writing its values.
 */
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.ApplicationServices;

internal partial class ConfigurationSectionOnRegistry
{
    /// <summary>
    /// Opens the key for reading only, or for writing, making it when missing. A read-only
    /// section over a key that does not exist is null.
    /// </summary>
    internal static unsafe ConfigurationSectionOnRegistry Open(string keyPath, bool readOnly)
    {
        HKEY__* hKey;
        int status = readOnly ? NativeMethods.RegOpenKeyEx(keyPath, &hKey) : NativeMethods.RegCreateKeyEx(keyPath, &hKey);
        return status == 0 ? new ConfigurationSectionOnRegistry(hKey, readOnly) : null;
    }

    public virtual unsafe object ReadProperty(string propertyName, object defaultValue)
    {
        object value;
        return NativeMethods.RegQueryValueEx(m_hKey, propertyName, out value) == 0 ? value : defaultValue;
    }

    public virtual unsafe void WriteProperty(string propertyName, object value)
    {
        throwIfReadOnly();
        if (NativeMethods.RegSetValueEx(m_hKey, propertyName, value) != 0)
            throw new Exception(ErrorStatus.InvalidInput);
    }
}

/*
 * A section of the user's settings: named values that can be read, and written unless the section
 * was opened read-only. Close, or Dispose, releases what the section holds open.
 */
using System;

namespace Solvania.Renvevel.ApplicationServices;

public interface IConfigurationSection : IDisposable
{
    bool IsReadOnly { get; }

    /// <summary>
    /// Gives the named value, or defaultValue when the section has none of that name.
    /// </summary>
    object ReadProperty(string propertyName, object defaultValue);

    /// <summary>
    /// Sets the named value; a read-only section refuses with ErrorStatus.IsReading.
    /// </summary>
    void WriteProperty(string propertyName, object value);

    void Close();
}

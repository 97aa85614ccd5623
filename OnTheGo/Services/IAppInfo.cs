/*
 * Read-only app name, integer build number and version string; the Obsolete attribute marks every
 * use as deprecated.
 */
using System;

namespace OnTheGo.Services
{
    /// <summary>
    /// Defunct interface
    /// </summary>
    [Obsolete]
    public interface IAppInfo
    {
        string AppName { get; }
        int Build { get; }
        string Version { get; }
    }
}

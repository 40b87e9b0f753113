/*
 * STAND-IN for the CAD host program, which is not rebuilt: its publishing part. It keeps the
 * drawing's layouts, which a publish run takes as sheets by name, and the reactors that plug-ins
 * register; a run reports each step to every registered reactor with its info block. A host
 * reactor's virtual functions are a table of delegates that its m_vtbl holds by GCHandle; an empty
 * entry does nothing. It also stands in for the Windows registry calls, over Mono's registry under
 * the current user, with a key handle being a GCHandle to the open RegistryKey.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

internal struct GcPlDSDData
{
    public GcRxObject m_rx;
}

internal struct GcPlPlotLogger
{
    public GcRxObject m_rx;
}

internal unsafe struct GcPublishReactorInfo
{
    public GcPlDSDData* m_dsdData;
    public GcPlPlotLogger* m_plotLogger;
    public char* m_sheetName;
    public byte m_cancelled;
}

internal unsafe struct GcPublishUIReactorInfo
{
    public GcPlDSDData* m_dsdData;
    public byte m_background;
}

internal unsafe struct GcDMMSheetReactorInfo
{
    public int m_plotRotation;
    public int m_plotPaperUnit;
    public int m_plotType;
    public GcPlPlotLogger* m_plotLogger;
    public PublishHost.GcDbDatabase* m_database;
    public PublishHost.GcDbLayout* m_layout;
}

internal unsafe struct GcDMMEntityReactorInfo
{
    public PublishHost.GcDbEntity* m_entity;
    public GcPlPlotLogger* m_plotLogger;
    public byte m_cancelled;
    public char* m_uniqueId;
    public IntPtr m_effectiveBlockLayerId;
}

internal struct GcPublishReactor
{
    public GcRxObject m_rx;
    public IntPtr m_vtbl;
}

internal struct GcPublishUIReactor
{
    public GcRxObject m_rx;
    public IntPtr m_vtbl;
}

internal struct GcDMMReactor
{
    public GcRxObject m_rx;
    public IntPtr m_vtbl;
}

internal unsafe delegate void GcPublishReactorCall(GcPublishReactor* self, GcPublishReactorInfo* info);

internal unsafe delegate void GcPublishUIReactorCall(GcPublishUIReactor* self, IUnknown** pUnk, GcPublishUIReactorInfo* info);

internal unsafe delegate void GcDMMSheetCall(GcDMMReactor* self, GcDMMSheetReactorInfo* info);

internal unsafe delegate void GcDMMEntityCall(GcDMMReactor* self, GcDMMEntityReactorInfo* info);

internal sealed class GcPublishReactorVtbl
{
    public GcPublishReactorCall AboutToBeginBackgroundPublishing;
    public GcPublishReactorCall AboutToBeginPublishing;
    public GcPublishReactorCall BeginPublishingSheet;
    public GcPublishReactorCall BeginAggregation;
    public GcPublishReactorCall AboutToEndPublishing;
    public GcPublishReactorCall AboutToMoveFile;
    public GcPublishReactorCall EndPublish;
    public GcPublishReactorCall CancelledOrFailedPublishing;
}

internal sealed class GcPublishUIReactorVtbl
{
    public GcPublishUIReactorCall InitPublishOptionsDialog;
}

internal sealed class GcDMMReactorVtbl
{
    public GcDMMEntityCall BeginEntity;
    public GcDMMEntityCall EndEntity;
    public GcDMMSheetCall BeginSheet;
    public GcDMMSheetCall EndSheet;
}

internal static unsafe partial class Module1
{
    internal static void gcplAddPublishReactor(GcPublishReactor* reactor)
    {
        PublishHost.s_publishReactors.Add((IntPtr)reactor);
    }

    internal static void gcplRemovePublishReactor(GcPublishReactor* reactor)
    {
        PublishHost.s_publishReactors.Remove((IntPtr)reactor);
    }

    internal static void gcplAddPublishUIReactor(GcPublishUIReactor* reactor)
    {
        PublishHost.s_publishUIReactors.Add((IntPtr)reactor);
    }

    internal static void gcplRemovePublishUIReactor(GcPublishUIReactor* reactor)
    {
        PublishHost.s_publishUIReactors.Remove((IntPtr)reactor);
    }

    internal static void gcplAddDMMReactor(GcDMMReactor* reactor)
    {
        PublishHost.s_dmmReactors.Add((IntPtr)reactor);
    }

    internal static void gcplRemoveDMMReactor(GcDMMReactor* reactor)
    {
        PublishHost.s_dmmReactors.Remove((IntPtr)reactor);
    }
}

/// <summary>
/// The host's drawing with its layouts, and its publish runs.
/// </summary>
internal static unsafe class PublishHost
{
    // The drawing's objects, kept here so that they meet no other part of the stand-in.
    internal struct GcDbDatabase
    {
        public GcRxObject m_rx;
    }

    internal struct GcDbLayerTableRecord
    {
        public GcRxObject m_rx;
    }

    internal struct GcDbLayout
    {
        public GcRxObject m_rx;
    }

    internal struct GcDbEntity
    {
        public GcRxObject m_rx;
    }

    private sealed class Layout
    {
        public PublishHost.GcDbLayout* m_id;
        public int m_rotation;
        public int m_paperUnit;
        public int m_plotType;
        public List<IntPtr> m_entities = new List<IntPtr>();
    }

    internal static readonly List<IntPtr> s_publishReactors = new List<IntPtr>();
    internal static readonly List<IntPtr> s_publishUIReactors = new List<IntPtr>();
    internal static readonly List<IntPtr> s_dmmReactors = new List<IntPtr>();

    private static readonly Dictionary<string, Layout> s_layouts = new Dictionary<string, Layout>();
    private static readonly GcDbDatabase* s_database = Host.New<GcDbDatabase>();
    private static readonly GcDbLayerTableRecord* s_layer0 = Host.New<GcDbLayerTableRecord>();
    private static bool s_cancelled;

    /// <summary>
    /// Adds a layout with its plot settings and the given number of entities on layer 0 to the
    /// drawing, and gives its id.
    /// </summary>
    internal static IntPtr AddLayout(string name, int plotRotation, int plotPaperUnit, int plotType, int entities)
    {
        var layout = new Layout { m_id = Host.New<GcDbLayout>(), m_rotation = plotRotation, m_paperUnit = plotPaperUnit, m_plotType = plotType };
        for (int i = 0; i < entities; i++)
            layout.m_entities.Add((IntPtr)Host.New<GcDbEntity>());
        s_layouts[name] = layout;
        return (IntPtr)layout.m_id;
    }

    /// <summary>
    /// The user's Cancel in the progress dialog: the running job stops before its next sheet.
    /// </summary>
    internal static void Cancel()
    {
        s_cancelled = true;
    }

    /// <summary>
    /// Publishes the named layouts as sheets, in order, reporting each step to the reactors. A
    /// name that is no layout of the drawing fails the job; a cancel stops it. Returns whether
    /// the job ended.
    /// </summary>
    internal static bool Publish(bool background, params string[] sheets)
    {
        s_cancelled = false;
        var dsd = Host.New<GcPlDSDData>();
        var logger = Host.New<GcPlPlotLogger>();
        IUnknown* dialog = null;
        GcPublishUIReactorInfo ui = new GcPublishUIReactorInfo { m_dsdData = dsd, m_background = (byte)(background ? 1 : 0) };
        foreach (var r in s_publishUIReactors.ToArray())
            Vtbl<GcPublishUIReactorVtbl>(r).InitPublishOptionsDialog?.Invoke((GcPublishUIReactor*)r, &dialog, &ui);

        GcPublishReactorInfo info = new GcPublishReactorInfo { m_dsdData = dsd, m_plotLogger = logger };
        if (background)
            Report(&info, v => v.AboutToBeginBackgroundPublishing);
        Report(&info, v => v.AboutToBeginPublishing);
        bool failed = false;
        foreach (var name in sheets)
        {
            if (s_cancelled)
                break;
            info.m_sheetName = (char*)Marshal.StringToHGlobalUni(name);
            Report(&info, v => v.BeginPublishingSheet);
            Marshal.FreeHGlobal((IntPtr)info.m_sheetName);
            info.m_sheetName = null;
            Layout layout;
            if (!s_layouts.TryGetValue(name, out layout))
            {
                failed = true;
                break;
            }
            PublishSheet(name, layout, logger);
        }

        info.m_cancelled = (byte)(s_cancelled ? 1 : 0);
        bool ended = !failed && !s_cancelled;
        if (ended)
        {
            Report(&info, v => v.BeginAggregation);
            Report(&info, v => v.AboutToEndPublishing);
            Report(&info, v => v.AboutToMoveFile);
            Report(&info, v => v.EndPublish);
        }
        else
            Report(&info, v => v.CancelledOrFailedPublishing);
        Module1.gcrxRelease((GcRxObject*)dsd);
        Module1.gcrxRelease((GcRxObject*)logger);
        return ended;
    }

    private static void PublishSheet(string name, Layout layout, GcPlPlotLogger* logger)
    {
        var sheet = new GcDMMSheetReactorInfo
        {
            m_plotRotation = layout.m_rotation, m_plotPaperUnit = layout.m_paperUnit, m_plotType = layout.m_plotType,
            m_plotLogger = logger, m_database = s_database, m_layout = layout.m_id,
        };
        foreach (var r in s_dmmReactors.ToArray())
            Vtbl<GcDMMReactorVtbl>(r).BeginSheet?.Invoke((GcDMMReactor*)r, &sheet);
        for (int i = 0; i < layout.m_entities.Count; i++)
        {
            var entity = new GcDMMEntityReactorInfo
            {
                m_entity = (GcDbEntity*)layout.m_entities[i], m_plotLogger = logger, m_cancelled = (byte)(s_cancelled ? 1 : 0),
                m_uniqueId = (char*)Marshal.StringToHGlobalUni(name + "/" + (i + 1)), m_effectiveBlockLayerId = (IntPtr)s_layer0,
            };
            foreach (var r in s_dmmReactors.ToArray())
                Vtbl<GcDMMReactorVtbl>(r).BeginEntity?.Invoke((GcDMMReactor*)r, &entity);
            foreach (var r in s_dmmReactors.ToArray())
                Vtbl<GcDMMReactorVtbl>(r).EndEntity?.Invoke((GcDMMReactor*)r, &entity);
            Marshal.FreeHGlobal((IntPtr)entity.m_uniqueId);
        }
        foreach (var r in s_dmmReactors.ToArray())
            Vtbl<GcDMMReactorVtbl>(r).EndSheet?.Invoke((GcDMMReactor*)r, &sheet);
    }

    private static void Report(GcPublishReactorInfo* info, Func<GcPublishReactorVtbl, GcPublishReactorCall> slot)
    {
        foreach (var r in s_publishReactors.ToArray())
            slot(Vtbl<GcPublishReactorVtbl>(r))?.Invoke((GcPublishReactor*)r, info);
    }

    /// <summary>
    /// The virtual function table of a host reactor: all three reactor kinds keep it after m_rx.
    /// </summary>
    private static T Vtbl<T>(IntPtr reactor) where T : class
    {
        return (T)GCHandle.FromIntPtr(((GcPublishReactor*)reactor)->m_vtbl).Target;
    }
}

/// <summary>
/// The Windows registry calls, under the current user. They return 0 on success and a Windows
/// error code otherwise.
/// </summary>
internal static unsafe class NativeMethods
{
    private const int ERROR_FILE_NOT_FOUND = 2;
    private const int ERROR_INVALID_HANDLE = 6;

    /// <summary>
    /// Opens an existing key for reading.
    /// </summary>
    internal static int RegOpenKeyEx(string subKey, HKEY__** result)
    {
        return Handle(Registry.CurrentUser.OpenSubKey(subKey, false), result);
    }

    /// <summary>
    /// Opens a key for reading and writing, making it first when it is missing.
    /// </summary>
    internal static int RegCreateKeyEx(string subKey, HKEY__** result)
    {
        return Handle(Registry.CurrentUser.CreateSubKey(subKey), result);
    }

    internal static int RegQueryValueEx(HKEY__* hKey, string valueName, out object value)
    {
        value = null;
        if (hKey == null)
            return ERROR_INVALID_HANDLE;
        value = Key(hKey).GetValue(valueName);
        return value == null ? ERROR_FILE_NOT_FOUND : 0;
    }

    internal static int RegSetValueEx(HKEY__* hKey, string valueName, object value)
    {
        if (hKey == null)
            return ERROR_INVALID_HANDLE;
        Key(hKey).SetValue(valueName, value);
        return 0;
    }

    internal static int RegCloseKey(HKEY__* hKey)
    {
        var handle = GCHandle.FromIntPtr((IntPtr)hKey);
        ((RegistryKey)handle.Target).Close();
        handle.Free();
        return 0;
    }

    private static RegistryKey Key(HKEY__* hKey)
    {
        return (RegistryKey)GCHandle.FromIntPtr((IntPtr)hKey).Target;
    }

    private static int Handle(RegistryKey key, HKEY__** result)
    {
        *result = key == null ? null : (HKEY__*)GCHandle.ToIntPtr(GCHandle.Alloc(key));
        return key == null ? ERROR_FILE_NOT_FOUND : 0;
    }
}

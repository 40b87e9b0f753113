/*
 * Selections and the prompts that run themselves: a SelectionSet holds entity ids, a
 * SelectionFilter keeps only entities of the named types, a drag moves a selection after the
 * user's point with a callback for each sample, and the file prompts ask for a file name.
 * HostInput holds what the prompts share with the host: points in the host's form, the keyword of
 * the last answer, and selection sets that the host hands back.
 */
using System;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Geometry;

namespace Solvania.Renvevel.EditorInput;

public sealed class SelectionSet
{
    private readonly ObjectId[] m_ids;

    private SelectionSet(ObjectId[] ids)
    {
        m_ids = ids;
    }

    public static SelectionSet FromObjectIds(ObjectId[] ids)
    {
        return new SelectionSet((ObjectId[])ids.Clone());
    }

    public int Count
    {
        get { return m_ids.Length; }
    }

    public ObjectId[] GetObjectIds()
    {
        return (ObjectId[])m_ids.Clone();
    }
}

/// <summary>
/// Keeps only entities whose type name, as the host names it (LINE, CIRCLE), is one of those
/// given; case is ignored.
/// </summary>
public sealed class SelectionFilter
{
    private readonly string[] m_entityTypes;

    public SelectionFilter(params string[] entityTypes)
    {
        m_entityTypes = entityTypes;
    }

    /// <summary>
    /// The type names as the host takes them: separated by commas.
    /// </summary>
    internal string GetHostList()
    {
        return string.Join(",", m_entityTypes);
    }
}

public enum SamplerStatus
{
    OK = 0,
    NoChange = 1,
    Cancel = 2,
}

/// <summary>
/// Called with each point the user drags to; Cancel ends the drag.
/// </summary>
public delegate SamplerStatus DragCallback(Point3d current);

public sealed class PromptDragOptions : PromptOptions
{
    private readonly SelectionSet m_selection;
    private readonly DragCallback m_callback;

    public PromptDragOptions(SelectionSet selection, string message, DragCallback callback)
        : base(message)
    {
        m_selection = selection;
        m_callback = callback;
    }

    /// <summary>
    /// The host drags the selection; the point it ends at is the result.
    /// </summary>
    internal unsafe PromptResult DoIt()
    {
        ObjectId[] ids = m_selection.GetObjectIds();
        IntPtr* hostIds = stackalloc IntPtr[ids.Length];
        for (int i = 0; i < ids.Length; i++)
            hostIds[i] = ids[i].OldIdPtr;
        InitGet();
        GcGePoint3d point;
        int status = Module1.gcedDragGen(hostIds, ids.Length, GetPromptText(null), Sample, &point);
        if (status == GcEdCodes.RTKWORD)
            return new PromptPointResult(PromptStatus.Keyword, HostInput.Keyword());
        return new PromptPointResult((PromptStatus)status, HostInput.ToPoint3d(point));
    }

    private unsafe int Sample(GcGePoint3d* point)
    {
        switch (m_callback(HostInput.ToPoint3d(*point)))
        {
            case SamplerStatus.OK:
                return GcEdCodes.RTNORM;
            case SamplerStatus.NoChange:
                return GcEdCodes.RTNONE;
            default:
                return GcEdCodes.RTCAN;
        }
    }
}

/// <summary>
/// A file to open: the host takes only a file that exists. An empty answer takes InitialFileName.
/// </summary>
public sealed class PromptOpenFileOptions : PromptOptions
{
    public PromptOpenFileOptions(string message)
        : base(message)
    {
    }

    public string InitialFileName { get; set; }

    internal PromptFileNameResult DoIt()
    {
        return HostInput.FileName(Message, InitialFileName, 0);
    }
}

/// <summary>
/// A file to save to: any name. An empty answer takes InitialFileName.
/// </summary>
public sealed class PromptSaveFileOptions : PromptOptions
{
    public PromptSaveFileOptions(string message)
        : base(message)
    {
    }

    public string InitialFileName { get; set; }

    internal PromptFileNameResult DoIt()
    {
        return HostInput.FileName(Message, InitialFileName, GcEdCodes.FILED_SAVE);
    }
}

internal static unsafe class HostInput
{
    /// <summary>
    /// Size of the buffers that the host fills with a typed answer, its end mark included.
    /// </summary>
    internal const int BufferSize = 512;

    /// <summary>
    /// Deepest nesting of block references that a nested pick reports.
    /// </summary>
    internal const int MaxContainers = 32;

    internal static GcGePoint3d ToHost(Point3d point)
    {
        return new GcGePoint3d { x = point.X, y = point.Y, z = point.Z };
    }

    internal static Point3d ToPoint3d(GcGePoint3d point)
    {
        return new Point3d(point.x, point.y, point.z);
    }

    /// <summary>
    /// The keyword that the last prompt was answered with.
    /// </summary>
    internal static string Keyword()
    {
        char* buffer = stackalloc char[BufferSize];
        Module1.gcedGetInput(buffer, BufferSize);
        return new string(buffer);
    }

    internal static ObjectId[] ToObjectIds(IntPtr* ids, int count)
    {
        var result = new ObjectId[count];
        for (int i = 0; i < count; i++)
            result[i] = new ObjectId(ids[i]);
        return result;
    }

    internal static PromptFileNameResult FileName(string title, string initialFileName, int flags)
    {
        char* buffer = stackalloc char[BufferSize];
        int status = Module1.gcedGetFileD(title, initialFileName, flags, buffer, BufferSize);
        return new PromptFileNameResult((PromptStatus)status, status == GcEdCodes.RTNORM ? new string(buffer) : null);
    }
}

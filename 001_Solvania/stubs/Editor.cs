/*
 * STAND-IN for the CAD host program, which is not rebuilt: its command line, drawing and screen.
 * Prompts read the user's answer from standard input and parse it by the rules of their kind:
 * a point as x,y[,z]; numbers with the init-get flags (no empty answer, no zero, no negative);
 * a keyword of the last init-get; a distance or angle also as a point from the base point. An
 * answer that does not parse ends the prompt in RTERROR, the end of input in RTCAN. The drawing
 * is a list of entities, each a type name and the points of its path, which may lie inside a
 * block reference (INSERT); picks and selections test those points. The input-context reactors
 * registered with the host hear each prompt, selection, drag and command as it happens. The
 * screen is one tiled viewport: the view, regen and viewport calls keep only the current space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.EditorInput;
using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.Runtime;

internal struct GcGePoint3d
{
    public double x;
    public double y;
    public double z;
}

internal static class GcEdCodes
{
    internal const int RTNORM = 5100;
    internal const int RTNONE = 5000;
    internal const int RTERROR = -5001;
    internal const int RTCAN = -5002;
    internal const int RTKWORD = -5005;
    internal const int RSG_NONULL = 1;
    internal const int RSG_NOZERO = 2;
    internal const int RSG_NONEG = 4;
    internal const int FILED_SAVE = 1;
}

internal struct GcMgPointFilter
{
    public GcRxObject m_rx;
}

internal struct GcMgPointMonitor
{
    public GcRxObject m_rx;
}

/// <summary>
/// An input-context reactor: m_editor is a GCHandle of the Editor, m_events the kinds it hears.
/// </summary>
internal struct GcMgInputContextReactor
{
    public IntPtr m_editor;
    public long m_events;
}

internal struct GcDbViewTableRecord
{
    public GcRxObject m_rx;
}

internal struct GcGsManager
{
    public GcRxObject m_rx;
}

/// <summary>
/// Called with each point of a drag; answers RTNORM, RTNONE (no change) or RTCAN.
/// </summary>
internal unsafe delegate int DragSampler(GcGePoint3d* point);

internal static unsafe partial class Host
{
    /// <summary>
    /// How far from a path a picked point may lie, in drawing units.
    /// </summary>
    internal const double PickBox = 0.5;

    private sealed class HostEntity
    {
        public string Type;
        public IntPtr Owner;
        public GcGePoint3d[] Points;
    }

    private static readonly List<IntPtr> s_entityIds = new List<IntPtr>();
    private static readonly Dictionary<IntPtr, HostEntity> s_entities = new Dictionary<IntPtr, HostEntity>();
    internal static readonly List<IntPtr> s_inputContextReactors = new List<IntPtr>();
    private static readonly Queue<string> s_pendingInput = new Queue<string>();
    private static readonly Queue<KeyValuePair<Func<int>, string[]>> s_queuedCommands = new Queue<KeyValuePair<Func<int>, string[]>>();
    internal static readonly HashSet<IntPtr> s_hiddenWindows = new HashSet<IntPtr>();
    private static IntPtr[] s_pickFirst = new IntPtr[0];
    private static int s_initGetFlags;
    private static string[] s_keywords = new string[0];
    private static string s_keyword = "";
    internal static bool s_dragging;
    internal static bool s_paperSpace;
    internal static bool s_commandCancelled;
    internal static byte s_commandVersion = 1;
    private static GcGsManager* s_gsManager;

    /// <summary>
    /// Adds an entity of the drawing: its type and the x,y pairs of its path, inside the block
    /// reference owner (IntPtr.Zero for none).
    /// </summary>
    internal static IntPtr AddEntity(string type, IntPtr owner, params double[] xy)
    {
        var points = new GcGePoint3d[xy.Length / 2];
        for (int i = 0; i < points.Length; i++)
            points[i] = new GcGePoint3d { x = xy[2 * i], y = xy[2 * i + 1] };
        IntPtr id = (IntPtr)New<GcRxObject>();
        s_entityIds.Add(id);
        s_entities.Add(id, new HostEntity { Type = type.ToUpperInvariant(), Owner = owner, Points = points });
        return id;
    }

    internal static void ReportInputContext(GsInputContextTypes kind, EventArgs e)
    {
        foreach (IntPtr reactor in s_inputContextReactors.ToArray())
        {
            var r = (GcMgInputContextReactor*)reactor;
            if (s_inputContextReactors.Contains(reactor) && (r->m_events & (long)kind) != 0)
                ((Editor)GCHandle.FromIntPtr(r->m_editor).Target).NotifyInputContext(kind, e);
        }
    }

    internal static void AddInputContextReactor(IntPtr reactor)
    {
        s_inputContextReactors.Add(reactor);
    }

    internal static void RemoveInputContextReactor(IntPtr reactor)
    {
        s_inputContextReactors.Remove(reactor);
    }

    internal static void InitGet(int flags, string keywords)
    {
        s_initGetFlags = flags;
        s_keywords = string.IsNullOrEmpty(keywords) ? new string[0] : keywords.Split(' ');
    }

    /// <summary>
    /// The next answer: one the host was handed with a queued command, else a typed line.
    /// </summary>
    private static string NextAnswer(string prompt)
    {
        if (s_pendingInput.Count == 0)
            return ReadLine(prompt);
        string answer = s_pendingInput.Dequeue();
        Console.WriteLine(prompt + answer);
        return answer;
    }

    /// <summary>
    /// Reads the answer to a prompt under the last init-get, which it uses up. An empty answer
    /// is asked again when the flags refuse one; an answer that is a keyword gives RTKWORD.
    /// </summary>
    private static int Ask(string prompt, out string answer, out int flags)
    {
        flags = s_initGetFlags;
        string[] keywords = s_keywords;
        s_initGetFlags = 0;
        s_keywords = new string[0];
        while (true)
        {
            answer = NextAnswer(prompt);
            if (answer == null)
                return GcEdCodes.RTCAN;
            answer = answer.Trim();
            if (answer.Length > 0)
                break;
            if ((flags & GcEdCodes.RSG_NONULL) == 0)
                return GcEdCodes.RTNONE;
        }
        foreach (string keyword in keywords)
        {
            if (string.Equals(keyword, answer, StringComparison.OrdinalIgnoreCase))
            {
                s_keyword = keyword;
                return GcEdCodes.RTKWORD;
            }
        }
        return GcEdCodes.RTNORM;
    }

    private static int Invalid()
    {
        Console.WriteLine("Invalid input.");
        return GcEdCodes.RTERROR;
    }

    private static T WithKeywords<T>(T options) where T : PromptOptions
    {
        foreach (string keyword in s_keywords)
            options.Keywords.Add(keyword);
        return options;
    }

    private static bool TryParsePoint(string text, out GcGePoint3d point)
    {
        point = default(GcGePoint3d);
        string[] parts = text.Trim('(', ')').Split(',');
        var values = new double[3];
        if (parts.Length < 2 || parts.Length > 3)
            return false;
        for (int i = 0; i < parts.Length; i++)
        {
            if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                return false;
        }
        point = new GcGePoint3d { x = values[0], y = values[1], z = values[2] };
        return true;
    }

    /// <summary>
    /// The kind that ends a prompt: the bit after the one that begins it.
    /// </summary>
    private static GsInputContextTypes Got(GsInputContextTypes getKind)
    {
        return (GsInputContextTypes)((long)getKind << 1);
    }

    private static Point3d ToPoint3d(GcGePoint3d p)
    {
        return new Point3d(p.x, p.y, p.z);
    }

    private static void Copy(string text, char* buffer, int size)
    {
        int n = Math.Min(text.Length, size - 1);
        for (int i = 0; i < n; i++)
            buffer[i] = text[i];
        buffer[n] = '\0';
    }

    private static int CheckNumber(double value, int flags)
    {
        if ((flags & GcEdCodes.RSG_NOZERO) != 0 && value == 0 || (flags & GcEdCodes.RSG_NONEG) != 0 && value < 0)
            return Invalid();
        return GcEdCodes.RTNORM;
    }

    internal static int GetPoint(GsInputContextTypes getKind, PromptPointOptions options, GcGePoint3d* result)
    {
        ReportInputContext(getKind, new PromptPointOptionsEventArgs(WithKeywords(options)));
        *result = default(GcGePoint3d);
        int status = Ask(options.Message, out string answer, out _);
        if (status == GcEdCodes.RTNORM && !TryParsePoint(answer, out *result))
            status = Invalid();
        var pointResult = status == GcEdCodes.RTKWORD
            ? new PromptPointResult(PromptStatus.Keyword, s_keyword)
            : new PromptPointResult((PromptStatus)status, ToPoint3d(*result));
        ReportInputContext(Got(getKind), new PromptPointResultEventArgs(pointResult));
        return status;
    }

    /// <summary>
    /// A number, or with a base point a point whose distance or direction from it is taken.
    /// Angles are typed in degrees and given in radians.
    /// </summary>
    internal static int GetReal(GsInputContextTypes getKind, EventArgs options, string prompt, GcGePoint3d* basePoint, double* value)
    {
        ReportInputContext(getKind, options);
        bool angle = getKind == GsInputContextTypes.getAngle;
        *value = 0;
        int status = Ask(prompt, out string answer, out int flags);
        if (status == GcEdCodes.RTNORM)
        {
            if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                *value = angle ? number * Math.PI / 180.0 : number;
            else if (basePoint != null && TryParsePoint(answer, out GcGePoint3d point))
            {
                double dx = point.x - basePoint->x, dy = point.y - basePoint->y, dz = point.z - basePoint->z;
                *value = angle ? Math.Atan2(dy, dx) : Math.Sqrt(dx * dx + dy * dy + dz * dz);
                if (*value < 0)
                    *value += 2 * Math.PI;
            }
            else
                status = Invalid();
            if (status == GcEdCodes.RTNORM)
                status = CheckNumber(*value, flags);
        }
        var result = status == GcEdCodes.RTKWORD
            ? new PromptDoubleResult(PromptStatus.Keyword, s_keyword)
            : new PromptDoubleResult((PromptStatus)status, *value);
        ReportInputContext(Got(getKind), new PromptDoubleResultEventArgs(result));
        return status;
    }

    internal static int GetInt(string prompt, int* value)
    {
        ReportInputContext(GsInputContextTypes.getInteger, new PromptIntegerOptionsEventArgs(WithKeywords(new PromptIntegerOptions(prompt))));
        *value = 0;
        int status = Ask(prompt, out string answer, out int flags);
        if (status == GcEdCodes.RTNORM)
            status = int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out *value) ? CheckNumber(*value, flags) : Invalid();
        var result = status == GcEdCodes.RTKWORD
            ? new PromptIntegerResult(PromptStatus.Keyword, s_keyword)
            : new PromptIntegerResult((PromptStatus)status, *value);
        ReportInputContext(GsInputContextTypes.gotInteger, new PromptIntegerResultEventArgs(result));
        return status;
    }

    /// <summary>
    /// Any answer, an empty one too; without spaces allowed the answer ends at its first space.
    /// </summary>
    internal static int GetString(bool allowSpaces, string prompt, char* buffer, int size)
    {
        ReportInputContext(GsInputContextTypes.getString, new PromptStringOptionsEventArgs(new PromptStringOptions(prompt) { AllowSpaces = allowSpaces }));
        InitGet(0, null);
        string answer = NextAnswer(prompt);
        int status = answer == null ? GcEdCodes.RTCAN : GcEdCodes.RTNORM;
        if (answer != null && !allowSpaces && answer.IndexOf(' ') >= 0)
            answer = answer.Substring(0, answer.IndexOf(' '));
        Copy(answer ?? "", buffer, size);
        ReportInputContext(GsInputContextTypes.gotString, new PromptStringResultEventArgs(new PromptResult((PromptStatus)status, answer)));
        return status;
    }

    /// <summary>
    /// The answer must be one of the keywords, given as the keyword itself.
    /// </summary>
    internal static int GetKword(string prompt, char* buffer, int size)
    {
        ReportInputContext(GsInputContextTypes.getKeyword, new PromptKeywordOptionsEventArgs(WithKeywords(new PromptKeywordOptions(prompt))));
        int status = Ask(prompt, out _, out _);
        if (status == GcEdCodes.RTKWORD)
        {
            status = GcEdCodes.RTNORM;
            Copy(s_keyword, buffer, size);
        }
        else if (status == GcEdCodes.RTNORM)
            status = Invalid();
        ReportInputContext(GsInputContextTypes.gotKeyword, new PromptStringResultEventArgs(new PromptResult((PromptStatus)status, status == GcEdCodes.RTNORM ? s_keyword : null)));
        return status;
    }

    internal static int GetInput(char* buffer, int size)
    {
        Copy(s_keyword, buffer, size);
        return GcEdCodes.RTNORM;
    }

    internal static int GetFile(string title, string defaultName, int flags, char* buffer, int size)
    {
        string answer = NextAnswer(title + (string.IsNullOrEmpty(defaultName) ? "" : " <" + defaultName + ">") + ": ");
        if (answer == null)
            return GcEdCodes.RTCAN;
        answer = answer.Trim().Length == 0 ? defaultName : answer.Trim();
        if (string.IsNullOrEmpty(answer) || (flags & GcEdCodes.FILED_SAVE) == 0 && !File.Exists(answer))
            return Invalid();
        Copy(answer, buffer, size);
        return GcEdCodes.RTNORM;
    }

    private static double Distance(GcGePoint3d p, GcGePoint3d a, GcGePoint3d b)
    {
        double dx = b.x - a.x, dy = b.y - a.y;
        double length = dx * dx + dy * dy;
        double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * dx + (p.y - a.y) * dy) / length));
        double ex = a.x + t * dx - p.x, ey = a.y + t * dy - p.y;
        return Math.Sqrt(ex * ex + ey * ey);
    }

    /// <summary>
    /// The paths of an entity and of everything inside it, as segments; a single point is a
    /// segment of no length.
    /// </summary>
    private static List<GcGePoint3d[]> Segments(IntPtr id)
    {
        var result = new List<GcGePoint3d[]>();
        GcGePoint3d[] points = s_entities[id].Points;
        for (int i = 0; i < points.Length; i++)
            result.Add(new[] { points[i], points[Math.Min(i + 1, points.Length - 1)] });
        foreach (IntPtr child in s_entityIds)
        {
            if (s_entities[child].Owner == id)
                result.AddRange(Segments(child));
        }
        return result;
    }

    /// <summary>
    /// The first entity directly inside owner whose paths pass within the pick box of the point.
    /// </summary>
    private static IntPtr Hit(IntPtr owner, GcGePoint3d point)
    {
        foreach (IntPtr id in s_entityIds)
        {
            if (s_entities[id].Owner != owner)
                continue;
            foreach (GcGePoint3d[] segment in Segments(id))
            {
                if (Distance(point, segment[0], segment[1]) <= PickBox)
                    return id;
            }
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// Picks the entity under a typed point: the top-level one, or with containers the innermost
    /// one, its block references written innermost first.
    /// </summary>
    internal static int EntSel(string prompt, IntPtr* id, GcGePoint3d* picked, IntPtr* containers, int max, int* count)
    {
        bool nested = containers != null;
        ReportInputContext(nested ? GsInputContextTypes.getNestedEntity : GsInputContextTypes.getEntity, nested
            ? (EventArgs)new PromptNestedEntityOptionsEventArgs(WithKeywords(new PromptNestedEntityOptions(prompt)))
            : new PromptEntityOptionsEventArgs(WithKeywords(new PromptEntityOptions(prompt))));
        *id = IntPtr.Zero;
        *picked = default(GcGePoint3d);
        var path = new List<IntPtr>();
        int status = Ask(prompt, out string answer, out _);
        if (status == GcEdCodes.RTNORM && TryParsePoint(answer, out *picked) && (*id = Hit(IntPtr.Zero, *picked)) != IntPtr.Zero)
        {
            ReportInputContext(GsInputContextTypes.rollover, new RolloverEventArgs(new ObjectId(*id)));
            for (IntPtr inner; nested && path.Count < max && (inner = Hit(*id, *picked)) != IntPtr.Zero; *id = inner)
                path.Insert(0, *id);
        }
        else if (status == GcEdCodes.RTNORM)
            status = Invalid();
        if (nested)
        {
            for (int i = 0; i < path.Count; i++)
                containers[i] = path[i];
            *count = path.Count;
        }
        var result = status == GcEdCodes.RTKWORD
            ? new PromptNestedEntityResult(PromptStatus.Keyword, s_keyword)
            : new PromptNestedEntityResult((PromptStatus)status, new ObjectId(*id), ToPoint3d(*picked), path.ConvertAll(c => new ObjectId(c)).ToArray());
        ReportInputContext(nested ? GsInputContextTypes.gotNestedEntity : GsInputContextTypes.gotEntity, nested
            ? (EventArgs)new PromptNestedEntityResultEventArgs(result)
            : new PromptEntityResultEventArgs(result));
        ReportInputContext(GsInputContextTypes.endingEntityPrompt, new PromptForEntityEndingEventArgs(result));
        return status;
    }

    private static bool Inside(GcGePoint3d p, GcGePoint3d[] polygon)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            GcGePoint3d a = polygon[i], b = polygon[j];
            if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                inside = !inside;
        }
        return inside;
    }

    private static double Side(GcGePoint3d a, GcGePoint3d b, GcGePoint3d p)
    {
        return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
    }

    private static bool Crosses(GcGePoint3d[] segment, GcGePoint3d[] path, bool closed)
    {
        int edges = closed ? path.Length : path.Length - 1;
        for (int i = 0; i < edges; i++)
        {
            GcGePoint3d a = path[i], b = path[(i + 1) % path.Length];
            if (Side(a, b, segment[0]) * Side(a, b, segment[1]) <= 0 && Side(segment[0], segment[1], a) * Side(segment[0], segment[1], b) <= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Selects the top-level entities of the filter's types: W and WP those wholly inside the
    /// window or polygon, C and CP those inside or crossing it, F those crossing the fence. The
    /// stand-in's entities have no sub-entities. Nothing selected is an error.
    /// </summary>
    internal static int SSGet(string mode, GcGePoint3d* points, int count, string filter, IntPtr* ss)
    {
        ReportInputContext(GsInputContextTypes.getSelection, new PromptSelectionOptionsEventArgs(new PromptSelectionOptions()));
        var shape = new GcGePoint3d[count];
        for (int i = 0; i < count; i++)
            shape[i] = points[i];
        if (mode == "W" || mode == "C")
        {
            GcGePoint3d a = points[0], b = points[1];
            shape = new[] { a, new GcGePoint3d { x = b.x, y = a.y }, b, new GcGePoint3d { x = a.x, y = b.y } };
        }
        var types = filter == null ? null : new List<string>(filter.ToUpperInvariant().Split(','));
        var selected = new List<IntPtr>();
        foreach (IntPtr id in s_entityIds)
        {
            if (s_entities[id].Owner != IntPtr.Zero || types != null && !types.Contains(s_entities[id].Type))
                continue;
            bool all = true, any = false;
            foreach (GcGePoint3d[] segment in Segments(id))
            {
                bool inside = mode != "F" && Inside(segment[0], shape) && Inside(segment[1], shape);
                all &= inside;
                any |= inside || Crosses(segment, shape, mode != "F");
            }
            if (mode.StartsWith("W") ? all : any)
                selected.Add(id);
        }
        SelectionSet set = SelectionSet.FromObjectIds(selected.ConvertAll(id => new ObjectId(id)).ToArray());
        if (selected.Count > 0)
        {
            ReportInputContext(GsInputContextTypes.selectionAdded, new SelectionAddedEventArgs(set));
            ReportInputContext(GsInputContextTypes.endingSelectionPrompt, new PromptForSelectionEndingEventArgs(set));
        }
        int status = selected.Count > 0 ? GcEdCodes.RTNORM : GcEdCodes.RTERROR;
        *ss = status == GcEdCodes.RTNORM ? GCHandle.ToIntPtr(GCHandle.Alloc(selected.ToArray())) : IntPtr.Zero;
        ReportInputContext(GsInputContextTypes.gotSelection, new PromptSelectionResultEventArgs(new PromptSelectionResult((PromptStatus)status, status == GcEdCodes.RTNORM ? set : null)));
        return status;
    }

    internal static IntPtr[] SelectionSetIds(IntPtr ss)
    {
        return (IntPtr[])GCHandle.FromIntPtr(ss).Target;
    }

    /// <summary>
    /// Makes the objects the pick-first set; ids that are not top-level entities are refused.
    /// Reports the objects that left and joined the set, and the document's implied selection change.
    /// </summary>
    internal static int SSSetFirst(IntPtr* ids, int count)
    {
        var set = new List<IntPtr>();
        for (int i = 0; i < count; i++)
        {
            if (!s_entities.TryGetValue(ids[i], out HostEntity entity) || entity.Owner != IntPtr.Zero)
                return (int)ErrorStatus.InvalidInput;
            set.Add(ids[i]);
        }
        var removed = new List<IntPtr>(s_pickFirst);
        removed.RemoveAll(set.Contains);
        var added = new List<IntPtr>(set);
        added.RemoveAll(id => Array.IndexOf(s_pickFirst, id) >= 0);
        s_pickFirst = set.ToArray();
        if (removed.Count > 0)
            ReportInputContext(GsInputContextTypes.selectionRemoved, new SelectionRemovedEventArgs(SelectionSet.FromObjectIds(removed.ConvertAll(id => new ObjectId(id)).ToArray())));
        if (added.Count > 0)
            ReportInputContext(GsInputContextTypes.selectionAdded, new SelectionAddedEventArgs(SelectionSet.FromObjectIds(added.ConvertAll(id => new ObjectId(id)).ToArray())));
        ReportDocumentEvent(CurrentDocument(), 4096, EventArgs.Empty);
        return 0;
    }

    /// <summary>
    /// Drags the objects to the typed point: the sampler hears it and may cancel the drag.
    /// </summary>
    internal static int DragGen(string prompt, DragSampler sampler, GcGePoint3d* point)
    {
        *point = default(GcGePoint3d);
        s_dragging = true;
        int status = Ask(prompt, out string answer, out _);
        if (status == GcEdCodes.RTNORM && !TryParsePoint(answer, out *point))
            status = Invalid();
        if (status == GcEdCodes.RTNORM)
        {
            ReportInputContext(GsInputContextTypes.sampler, new DraggingEventArgs(ToPoint3d(*point)));
            if (sampler(point) == GcEdCodes.RTCAN)
                status = GcEdCodes.RTCAN;
        }
        s_dragging = false;
        ReportInputContext(GsInputContextTypes.completeSampler, new DraggingEndedEventArgs((PromptStatus)status));
        return status;
    }

    /// <summary>
    /// Queues a command line from a plug-in; it runs when the current command returns.
    /// </summary>
    internal static void QueueCommand(Func<int> callback, string[] line)
    {
        s_queuedCommands.Enqueue(new KeyValuePair<Func<int>, string[]>(callback, line));
    }

    /// <summary>
    /// Runs the queued commands, the words after a command's name answering its prompts, and
    /// calls back each one's plug-in when it is done.
    /// </summary>
    internal static void RunQueuedCommands(IntPtr doc)
    {
        while (s_queuedCommands.Count > 0)
        {
            KeyValuePair<Func<int>, string[]> queued = s_queuedCommands.Dequeue();
            for (int i = 1; i < queued.Value.Length; i++)
                s_pendingInput.Enqueue(queued.Value[i]);
            s_commandCancelled = !RunCommandLine(doc, queued.Value.Length > 0 ? queued.Value[0] : "");
            s_pendingInput.Clear();
            queued.Key();
        }
    }

    internal static GcGsManager* GsManager()
    {
        if (s_gsManager == null)
            s_gsManager = New<GcGsManager>();
        return s_gsManager;
    }
}

internal static unsafe partial class Module1
{
    internal static void gcedInitGet(int flags, string keywords) { Host.InitGet(flags, keywords); }
    internal static int gcedGetInput(char* buffer, int size) { return Host.GetInput(buffer, size); }
    internal static int gcedGetString(int cronly, string prompt, char* buffer, int size) { return Host.GetString(cronly != 0, prompt, buffer, size); }
    internal static int gcedGetKword(string prompt, char* buffer, int size) { return Host.GetKword(prompt, buffer, size); }
    internal static int gcedGetInt(string prompt, int* value) { return Host.GetInt(prompt, value); }
    internal static int gcedGetFileD(string title, string defaultName, int flags, char* buffer, int size) { return Host.GetFile(title, defaultName, flags, buffer, size); }

    internal static int gcedGetPoint(GcGePoint3d* basePoint, string prompt, GcGePoint3d* result)
    {
        var options = new PromptPointOptions(prompt) { UseBasePoint = basePoint != null };
        if (basePoint != null)
            options.BasePoint = new Point3d(basePoint->x, basePoint->y, basePoint->z);
        return Host.GetPoint(GsInputContextTypes.getPoint, options, result);
    }

    internal static int gcedGetCorner(GcGePoint3d* basePoint, string prompt, GcGePoint3d* result)
    {
        var options = new PromptCornerOptions(prompt, new Point3d(basePoint->x, basePoint->y, basePoint->z));
        return Host.GetPoint(GsInputContextTypes.getCorner, options, result);
    }

    internal static int gcedGetReal(string prompt, double* value)
    {
        return Host.GetReal(GsInputContextTypes.getDouble, new PromptDoubleOptionsEventArgs(new PromptDoubleOptions(prompt)), prompt, null, value);
    }

    internal static int gcedGetDist(GcGePoint3d* basePoint, string prompt, double* value)
    {
        return Host.GetReal(GsInputContextTypes.getDistance, new PromptDistanceOptionsEventArgs(new PromptDistanceOptions(prompt)), prompt, basePoint, value);
    }

    internal static int gcedGetAngle(GcGePoint3d* basePoint, string prompt, double* value)
    {
        return Host.GetReal(GsInputContextTypes.getAngle, new PromptAngleOptionsEventArgs(new PromptAngleOptions(prompt)), prompt, basePoint, value);
    }

    internal static int gcedEntSel(string prompt, IntPtr* id, GcGePoint3d* picked) { return Host.EntSel(prompt, id, picked, null, 0, null); }
    internal static int gcedNEntSelP(string prompt, IntPtr* id, GcGePoint3d* picked, IntPtr* containers, int max, int* count) { return Host.EntSel(prompt, id, picked, containers, max, count); }
    internal static int gcedSSGet(string mode, GcGePoint3d* points, int count, string filter, bool forceSubEntitySelection, IntPtr* ss) { return Host.SSGet(mode, points, count, filter, ss); }
    internal static void gcedSSLength(IntPtr ss, int* length) { *length = Host.SelectionSetIds(ss).Length; }
    internal static void gcedSSName(IntPtr ss, int index, IntPtr* id) { *id = Host.SelectionSetIds(ss)[index]; }
    internal static void gcedSSFree(IntPtr ss) { GCHandle.FromIntPtr(ss).Free(); }
    internal static int gcedSSSetFirst(IntPtr* ids, int count) { return Host.SSSetFirst(ids, count); }
    internal static int gcedDragGen(IntPtr* ids, int count, string prompt, DragSampler sampler, GcGePoint3d* point) { return Host.DragGen(prompt, sampler, point); }
    internal static int gcedIsDragging() { return Host.s_dragging ? 1 : 0; }
    internal static void gcedCmdC(Func<int> callback, string[] line) { Host.QueueCommand(callback, line); }
    internal static bool gcedCmdCWasCancelled() { return Host.s_commandCancelled; }
    internal static void gcedAddInputContextReactor(GcMgInputContextReactor* reactor) { Host.AddInputContextReactor((IntPtr)reactor); }
    internal static void gcedRemoveInputContextReactor(GcMgInputContextReactor* reactor) { Host.RemoveInputContextReactor((IntPtr)reactor); }

    /// <summary>
    /// The host hides the window while the user works in the drawing.
    /// </summary>
    internal static int gcedStartUserInteraction(HWND__* hwnd) { Host.s_hiddenWindows.Add((IntPtr)hwnd); return 0; }
    internal static void gcedEndUserInteraction(HWND__* hwnd) { Host.s_hiddenWindows.Remove((IntPtr)hwnd); }

    /// <summary>
    /// Paper space is viewport 1; model space is the one tiled viewport, 2.
    /// </summary>
    internal static int gcedGetWinNum(int x, int y) { return Host.s_paperSpace ? 1 : 2; }
    internal static void gcedMspace() { Host.s_paperSpace = false; }
    internal static void gcedPspace() { Host.s_paperSpace = true; }
    internal static GcDbViewTableRecord* gcedGetCurrentView() { return Host.New<GcDbViewTableRecord>(); }
    internal static void gcedPostRegenAll() { Console.WriteLine("Regenerating model."); }
    internal static void gcedRedraw(int ent, int mode) { }
    internal static void gcedVports2VportTableRecords() { }
    internal static void gcedVportTableRecords2Vports() { }
    internal static void gcedPostCommandPrompt() { Console.Write("Command: "); }

    internal static byte gcedInitCommandVersion(byte version)
    {
        byte previous = Host.s_commandVersion;
        Host.s_commandVersion = version;
        return previous;
    }

    internal static byte gcedGetCommandVersion() { return Host.s_commandVersion; }
    internal static ErrorStatus applyCurDwgLayerTableChanges() { return Host.HasDocument() ? ErrorStatus.OK : ErrorStatus.InvalidDocument; }
    internal static GcGsManager* gcgsGetGsManager(int viewportNumber) { return Host.GsManager(); }
}

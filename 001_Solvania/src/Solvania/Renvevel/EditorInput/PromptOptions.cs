/*
 * What a plug-in asks the user through the Editor: the options of each kind of prompt. Every kind
 * has a message and the keywords the user may type instead of an answer; each adds its own rules
 * (an empty answer, a default, zero or negative numbers, limits, a base point). The rules become
 * the host's init-get flags, and GetPromptText builds the line the host shows: the message, then
 * the keywords in brackets and the default in angle brackets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Solvania.Renvevel.Geometry;

namespace Solvania.Renvevel.EditorInput;

/// <summary>
/// How a prompt ended. The values are the host's own status codes, so a host status is cast to it.
/// </summary>
public enum PromptStatus
{
    None = 5000,
    Modeless = 5027,
    Other = 5028,
    OK = 5100,
    Keyword = -5005,
    Cancel = -5002,
    Error = -5001,
}

/// <summary>
/// The keywords of a prompt, in the order shown. Default is the keyword that an empty answer to a
/// keyword prompt gives; null when an empty answer gives none.
/// </summary>
public sealed class KeywordCollection : IEnumerable<string>
{
    private readonly List<string> m_keywords = new List<string>();

    public void Add(string globalName)
    {
        m_keywords.Add(globalName);
    }

    public int Count
    {
        get { return m_keywords.Count; }
    }

    public string this[int index]
    {
        get { return m_keywords[index]; }
    }

    public string Default { get; set; }

    /// <summary>
    /// The keywords as the host takes them: separated by spaces.
    /// </summary>
    internal string GetGlobalKeywordString()
    {
        return string.Join(" ", m_keywords);
    }

    public IEnumerator<string> GetEnumerator()
    {
        return m_keywords.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public abstract class PromptOptions
{
    private readonly KeywordCollection m_keywords = new KeywordCollection();

    protected PromptOptions(string message)
    {
        Message = message;
        AppendKeywordsToMessage = true;
    }

    public string Message { get; set; }

    public KeywordCollection Keywords
    {
        get { return m_keywords; }
    }

    public bool AppendKeywordsToMessage { get; set; }

    /// <summary>
    /// Whether an empty answer ends the prompt with PromptStatus.None; otherwise the host asks
    /// again, or the kind ends in its own status.
    /// </summary>
    public bool AllowNone { get; set; }

    /// <summary>
    /// The host's init-get flags for these options.
    /// </summary>
    internal virtual int GetInitGetFlags()
    {
        return AllowNone ? 0 : GcEdCodes.RSG_NONULL;
    }

    /// <summary>
    /// Hands the flags and keywords to the host for the next prompt.
    /// </summary>
    internal void InitGet()
    {
        Module1.gcedInitGet(GetInitGetFlags(), m_keywords.GetGlobalKeywordString());
    }

    /// <summary>
    /// The message with " [A/B]" for the keywords and " &lt;default&gt;" added before its colon;
    /// the message as it is when there is nothing to add.
    /// </summary>
    internal string GetPromptText(string defaultText)
    {
        bool keywords = AppendKeywordsToMessage && m_keywords.Count > 0;
        if (!keywords && defaultText == null)
            return Message;
        string text = (Message ?? "").TrimEnd();
        if (text.EndsWith(":"))
            text = text.Substring(0, text.Length - 1).TrimEnd();
        if (keywords)
            text += " [" + string.Join("/", m_keywords) + "]";
        if (defaultText != null)
            text += " <" + defaultText + ">";
        return text + ": ";
    }
}

public class PromptPointOptions : PromptOptions
{
    public PromptPointOptions(string message)
        : base(message)
    {
    }

    public Point3d BasePoint { get; set; }

    public bool UseBasePoint { get; set; }
}

/// <summary>
/// A corner always has a base point: the opposite corner.
/// </summary>
public sealed class PromptCornerOptions : PromptPointOptions
{
    public PromptCornerOptions(string message, Point3d basePoint)
        : base(message)
    {
        BasePoint = basePoint;
        UseBasePoint = true;
    }
}

/// <summary>
/// A string prompt takes any answer, an empty one too; without AllowSpaces a space ends it.
/// </summary>
public sealed class PromptStringOptions : PromptOptions
{
    public PromptStringOptions(string message)
        : base(message)
    {
    }

    public bool AllowSpaces { get; set; }

    public string DefaultValue { get; set; }

    public bool UseDefaultValue { get; set; }
}

/// <summary>
/// The answer must be one of the keywords; an empty answer gives Keywords.Default when it is set.
/// </summary>
public sealed class PromptKeywordOptions : PromptOptions
{
    public PromptKeywordOptions(string message)
        : base(message)
    {
    }

    internal override int GetInitGetFlags()
    {
        return Keywords.Default != null ? 0 : base.GetInitGetFlags();
    }
}

public abstract class PromptNumericalOptions : PromptOptions
{
    protected PromptNumericalOptions(string message)
        : base(message)
    {
        AllowZero = true;
        AllowNegative = true;
    }

    public bool AllowZero { get; set; }

    public bool AllowNegative { get; set; }

    /// <summary>
    /// Whether an empty answer gives the default value.
    /// </summary>
    public bool UseDefaultValue { get; set; }

    internal override int GetInitGetFlags()
    {
        int flags = UseDefaultValue ? 0 : base.GetInitGetFlags();
        if (!AllowZero)
            flags |= GcEdCodes.RSG_NOZERO;
        if (!AllowNegative)
            flags |= GcEdCodes.RSG_NONEG;
        return flags;
    }
}

/// <summary>
/// An integer between LowerLimit and UpperLimit, both included; an answer outside them is refused.
/// </summary>
public sealed class PromptIntegerOptions : PromptNumericalOptions
{
    public PromptIntegerOptions(string message)
        : base(message)
    {
        LowerLimit = int.MinValue;
        UpperLimit = int.MaxValue;
    }

    public int DefaultValue { get; set; }

    public int LowerLimit { get; set; }

    public int UpperLimit { get; set; }
}

public class PromptDoubleOptions : PromptNumericalOptions
{
    public PromptDoubleOptions(string message)
        : base(message)
    {
    }

    public double DefaultValue { get; set; }

    internal virtual string GetDefaultText()
    {
        return DefaultValue.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Asks the host for the value of this kind.
    /// </summary>
    internal virtual unsafe int GetFromHost(string prompt, double* value)
    {
        return Module1.gcedGetReal(prompt, value);
    }
}

/// <summary>
/// A distance: typed as a number, or as a point whose distance from the base point is taken.
/// </summary>
public sealed class PromptDistanceOptions : PromptDoubleOptions
{
    public PromptDistanceOptions(string message)
        : base(message)
    {
    }

    public Point3d BasePoint { get; set; }

    public bool UseBasePoint { get; set; }

    internal override unsafe int GetFromHost(string prompt, double* value)
    {
        GcGePoint3d basePoint = HostInput.ToHost(BasePoint);
        return Module1.gcedGetDist(UseBasePoint ? &basePoint : null, prompt, value);
    }
}

/// <summary>
/// An angle in radians: typed in degrees, or as a point whose direction from the base point is
/// taken. The default is shown in degrees.
/// </summary>
public sealed class PromptAngleOptions : PromptDoubleOptions
{
    public PromptAngleOptions(string message)
        : base(message)
    {
    }

    public Point3d BasePoint { get; set; }

    public bool UseBasePoint { get; set; }

    internal override string GetDefaultText()
    {
        return (DefaultValue * 180.0 / System.Math.PI).ToString(CultureInfo.InvariantCulture);
    }

    internal override unsafe int GetFromHost(string prompt, double* value)
    {
        GcGePoint3d basePoint = HostInput.ToHost(BasePoint);
        return Module1.gcedGetAngle(UseBasePoint ? &basePoint : null, prompt, value);
    }
}

/// <summary>
/// An entity picked by a point on it; an empty answer is asked again unless AllowNone.
/// </summary>
public sealed class PromptEntityOptions : PromptOptions
{
    public PromptEntityOptions(string message)
        : base(message)
    {
    }
}

public sealed class PromptNestedEntityOptions : PromptOptions
{
    public PromptNestedEntityOptions(string message)
        : base(message)
    {
    }
}

/// <summary>
/// What the host shows while it selects: it comes with the PromptingForSelection event.
/// </summary>
public sealed class PromptSelectionOptions
{
    public string MessageForAdding { get; set; }
}

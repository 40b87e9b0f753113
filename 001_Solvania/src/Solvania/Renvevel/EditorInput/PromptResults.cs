/*
 * What a prompt gives back: its status and, by kind, the value typed. A prompt answered with a
 * keyword has the Keyword status and the keyword in StringResult.
 */
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Geometry;

namespace Solvania.Renvevel.EditorInput;

public class PromptResult
{
    private readonly PromptStatus m_status;
    private readonly string m_stringResult;

    internal PromptResult(PromptStatus status, string stringResult)
    {
        m_status = status;
        m_stringResult = stringResult;
    }

    public PromptStatus Status
    {
        get { return m_status; }
    }

    public string StringResult
    {
        get { return m_stringResult; }
    }
}

public sealed class PromptPointResult : PromptResult
{
    private readonly Point3d m_value;

    internal PromptPointResult(PromptStatus status, Point3d value)
        : base(status, null)
    {
        m_value = value;
    }

    internal PromptPointResult(PromptStatus status, string keyword)
        : base(status, keyword)
    {
    }

    public Point3d Value
    {
        get { return m_value; }
    }
}

public sealed class PromptDoubleResult : PromptResult
{
    private readonly double m_value;

    internal PromptDoubleResult(PromptStatus status, double value)
        : base(status, null)
    {
        m_value = value;
    }

    internal PromptDoubleResult(PromptStatus status, string keyword)
        : base(status, keyword)
    {
    }

    public double Value
    {
        get { return m_value; }
    }
}

public sealed class PromptIntegerResult : PromptResult
{
    private readonly int m_value;

    internal PromptIntegerResult(PromptStatus status, int value)
        : base(status, null)
    {
        m_value = value;
    }

    internal PromptIntegerResult(PromptStatus status, string keyword)
        : base(status, keyword)
    {
    }

    public int Value
    {
        get { return m_value; }
    }
}

/// <summary>
/// The entity picked and the point it was picked at.
/// </summary>
public class PromptEntityResult : PromptResult
{
    private readonly ObjectId m_objectId;
    private readonly Point3d m_pickedPoint;

    internal PromptEntityResult(PromptStatus status, ObjectId objectId, Point3d pickedPoint)
        : base(status, null)
    {
        m_objectId = objectId;
        m_pickedPoint = pickedPoint;
    }

    internal PromptEntityResult(PromptStatus status, string keyword)
        : base(status, keyword)
    {
    }

    public ObjectId ObjectId
    {
        get { return m_objectId; }
    }

    public Point3d PickedPoint
    {
        get { return m_pickedPoint; }
    }
}

/// <summary>
/// An entity picked inside the block references that hold it; GetContainers gives them, the
/// innermost first.
/// </summary>
public sealed class PromptNestedEntityResult : PromptEntityResult
{
    private readonly ObjectId[] m_containers;

    internal PromptNestedEntityResult(PromptStatus status, ObjectId objectId, Point3d pickedPoint, ObjectId[] containers)
        : base(status, objectId, pickedPoint)
    {
        m_containers = containers;
    }

    internal PromptNestedEntityResult(PromptStatus status, string keyword)
        : base(status, keyword)
    {
        m_containers = new ObjectId[0];
    }

    public ObjectId[] GetContainers()
    {
        return (ObjectId[])m_containers.Clone();
    }
}

/// <summary>
/// The entities selected; Value is null unless the status is OK.
/// </summary>
public sealed class PromptSelectionResult
{
    private readonly PromptStatus m_status;
    private readonly SelectionSet m_value;

    internal PromptSelectionResult(PromptStatus status, SelectionSet value)
    {
        m_status = status;
        m_value = value;
    }

    public PromptStatus Status
    {
        get { return m_status; }
    }

    public SelectionSet Value
    {
        get { return m_value; }
    }
}

/// <summary>
/// The file name chosen is the StringResult.
/// </summary>
public sealed class PromptFileNameResult : PromptResult
{
    internal PromptFileNameResult(PromptStatus status, string fileName)
        : base(status, fileName)
    {
    }
}

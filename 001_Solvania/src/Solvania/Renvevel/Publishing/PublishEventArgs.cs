/*
 * Arguments of the publish-reactor events: the job's sheet set, and for the events at the end of a
 * job its plot logger and whether the user cancelled it.
 */
using System;
using Solvania.Renvevel.PlottingServices;

namespace Solvania.Renvevel.Publishing;

public sealed class AboutToBeginBackgroundPublishingEventArgs : EventArgs
{
    private readonly DsdData m_dsdData;

    internal AboutToBeginBackgroundPublishingEventArgs(DsdData dsdData)
    {
        m_dsdData = dsdData;
    }

    public DsdData DsdData
    {
        get { return m_dsdData; }
    }
}

public sealed class AboutToBeginPublishingEventArgs : EventArgs
{
    private readonly DsdData m_dsdData;

    internal AboutToBeginPublishingEventArgs(DsdData dsdData)
    {
        m_dsdData = dsdData;
    }

    public DsdData DsdData
    {
        get { return m_dsdData; }
    }
}

/// <summary>
/// Tells which sheet of the job the host is about to publish, by its name.
/// </summary>
public sealed class BeginPublishingSheetEventArgs : EventArgs
{
    private readonly string m_sheetName;

    internal BeginPublishingSheetEventArgs(string sheetName)
    {
        m_sheetName = sheetName;
    }

    public string SheetName
    {
        get { return m_sheetName; }
    }
}

public sealed class BeginAggregationEventArgs : EventArgs
{
    private readonly DsdData m_dsdData;

    internal BeginAggregationEventArgs(DsdData dsdData)
    {
        m_dsdData = dsdData;
    }

    public DsdData DsdData
    {
        get { return m_dsdData; }
    }
}

public sealed class PublishEventArgs : EventArgs
{
    private readonly DsdData m_dsdData;
    private readonly PlotLogger m_plotLogger;
    private readonly bool m_isCancelled;

    internal PublishEventArgs(DsdData dsdData, PlotLogger plotLogger, bool isCancelled)
    {
        m_dsdData = dsdData;
        m_plotLogger = plotLogger;
        m_isCancelled = isCancelled;
    }

    public DsdData DsdData
    {
        get { return m_dsdData; }
    }

    public PlotLogger PlotLogger
    {
        get { return m_plotLogger; }
    }

    public bool IsCancelled
    {
        get { return m_isCancelled; }
    }
}

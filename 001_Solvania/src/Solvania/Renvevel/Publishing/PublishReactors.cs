/*
 * The library's native reactors behind Publisher. Each begins with the host reactor it derives
 * from, keeps a GCHandle to its Publisher and the bits of the events that have handlers, and turns
 * each host call of an event with its bit set into the Publisher's Fire method, with event args
 * built from the host's info block. An exception that a handler lets escape is reported and does
 * not go back into the host.
 */
using System;
using System.Runtime.InteropServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.PlottingServices;
using Solvania.Renvevel.Publishing;
using Solvania.Renvevel.Runtime;

/// <summary>
/// Helpers shared by the three reactor structs: they tie a reactor to its Publisher and gate each
/// host call on the reactor's event bits.
/// </summary>
internal static unsafe class MgReactor
{
    internal static IntPtr NewPublisherHandle(Publisher publisher)
    {
        // A normal GCHandle keeps the Publisher alive until FreePublisherHandle frees it, and its
        // IntPtr form fits in the native reactor.
        return GCHandle.ToIntPtr(GCHandle.Alloc(publisher));
    }

    internal static void FreePublisherHandle(IntPtr handle)
    {
        // Each handle is freed by the Delete of the reactor that stores it.
        GCHandle.FromIntPtr(handle).Free();
    }

    /// <summary>
    /// Calls fire with the Publisher when the event's bit is set in events.
    /// </summary>
    internal static void Fire(IntPtr publisher, int events, int eventType, Action<Publisher> fire)
    {
        // For example, with events 6 (bits 2 and 4 set), an eventType of 4 fires, and one of 8
        // returns before fire runs, so no args are built.
        if ((events & eventType) == 0)
            return;
        try
        {
            fire((Publisher)GCHandle.FromIntPtr(publisher).Target);
        }
        catch (System.Exception e)
        {
            // Catching here keeps a managed exception from unwinding into the host's native
            // caller; the exception is reported and the host call returns normally.
            UnhandledExceptionFilter.CerOrShowExceptionDialog(e);
        }
    }
}

/// <summary>
/// m_base must stay the first field: the host calls back with a pointer to it, and Fire casts that
/// pointer straight back to the whole struct.
/// </summary>
internal unsafe struct MgPublishReactor
{
    public GcPublishReactor m_base;
    public IntPtr m_publisher;
    public int m_events;

    /// <summary>
    /// One vtable serves every reactor of this kind, and its GCHandle is never freed, so the
    /// delegates stay alive while the host may call them; each entry passes its own bit, from 2 to
    /// 256.
    /// </summary>
    private static readonly IntPtr s_vtbl = GCHandle.ToIntPtr(GCHandle.Alloc(new GcPublishReactorVtbl
    {
        AboutToBeginBackgroundPublishing = (self, info) => Fire(self, 2, p => p.FireAboutToBeginBackgroundPublishing(new AboutToBeginBackgroundPublishingEventArgs(Dsd(info)))),
        AboutToBeginPublishing = (self, info) => Fire(self, 4, p => p.FireAboutToBeginPublishing(new AboutToBeginPublishingEventArgs(Dsd(info)))),
        BeginPublishingSheet = (self, info) => Fire(self, 8, p => p.FireBeginPublishingSheet(new BeginPublishingSheetEventArgs(new string(info->m_sheetName)))),
        BeginAggregation = (self, info) => Fire(self, 16, p => p.FireBeginAggregation(new BeginAggregationEventArgs(Dsd(info)))),
        AboutToEndPublishing = (self, info) => Fire(self, 32, p => p.FireAboutToEndPublishing(Args(info))),
        AboutToMoveFile = (self, info) => Fire(self, 64, p => p.FireAboutToMoveFile(Args(info))),
        EndPublish = (self, info) => Fire(self, 128, p => p.FireEndPublish(Args(info))),
        CancelledOrFailedPublishing = (self, info) => Fire(self, 256, p => p.FireCancelledOrFailedPublishing(Args(info))),
    }));

    internal static MgPublishReactor* Create(Publisher publisher)
    {
        var reactor = Host.New<MgPublishReactor>();
        reactor->m_base.m_vtbl = s_vtbl;
        reactor->m_publisher = MgReactor.NewPublisherHandle(publisher);
        return reactor;
    }

    internal static void Delete(MgPublishReactor* reactor)
    {
        // The handle is freed before the native object is released, and Publisher then sets its
        // field to null so the pointer is not used again.
        MgReactor.FreePublisherHandle(reactor->m_publisher);
        Module1.gcrxRelease((GcRxObject*)reactor);
    }

    private static void Fire(GcPublishReactor* self, int eventType, Action<Publisher> fire)
    {
        var reactor = (MgPublishReactor*)self;
        MgReactor.Fire(reactor->m_publisher, reactor->m_events, eventType, fire);
    }

    private static DsdData Dsd(GcPublishReactorInfo* info)
    {
        // The false autoDelete means the host keeps ownership of its sheet set, and this wrapper
        // never releases it.
        return new DsdData((IntPtr)info->m_dsdData, false);
    }

    private static PublishEventArgs Args(GcPublishReactorInfo* info)
    {
        // The host's cancelled flag counts as true when nonzero, and the logger is wrapped without
        // ownership, like the sheet set.
        return new PublishEventArgs(Dsd(info), new PlotLogger((IntPtr)info->m_plotLogger, false), info->m_cancelled != 0);
    }
}

internal unsafe struct MgPublishUIReactor
{
    public GcPublishUIReactor m_base;
    public IntPtr m_publisher;
    public int m_events;

    private static readonly IntPtr s_vtbl = GCHandle.ToIntPtr(GCHandle.Alloc(new GcPublishUIReactorVtbl
    {
        InitPublishOptionsDialog = (self, pUnk, info) =>
        {
            // This is the same cast back as in MgPublishReactor.Fire, done inline because this
            // reactor has one event, bit 2.
            var reactor = (MgPublishUIReactor*)self;
            // The args take the host's COM pointer and info block as raw pointers, and a nonzero
            // m_background counts as a background job.
            MgReactor.Fire(reactor->m_publisher, reactor->m_events, 2, p => p.FireInitPublishOptionsDialog(
                new PublishUIEventArgs(pUnk, new DsdData((IntPtr)info->m_dsdData, false), (IntPtr)info, info->m_background != 0)));
        },
    }));

    internal static MgPublishUIReactor* Create(Publisher publisher)
    {
        var reactor = Host.New<MgPublishUIReactor>();
        reactor->m_base.m_vtbl = s_vtbl;
        reactor->m_publisher = MgReactor.NewPublisherHandle(publisher);
        return reactor;
    }

    internal static void Delete(MgPublishUIReactor* reactor)
    {
        MgReactor.FreePublisherHandle(reactor->m_publisher);
        Module1.gcrxRelease((GcRxObject*)reactor);
    }
}

internal unsafe struct MgDwfMetadataManagerReactor
{
    public GcDMMReactor m_base;
    public IntPtr m_publisher;
    public int m_events;

    /// <summary>
    /// These bits, 2 to 16, live in this reactor's own m_events, so they can repeat the publish
    /// reactor's numbers without clashing.
    /// </summary>
    private static readonly IntPtr s_vtbl = GCHandle.ToIntPtr(GCHandle.Alloc(new GcDMMReactorVtbl
    {
        BeginEntity = (self, info) => Fire(self, 2, p => p.FireBeginEntity(Args(info))),
        EndEntity = (self, info) => Fire(self, 4, p => p.FireEndEntity(Args(info))),
        BeginSheet = (self, info) => Fire(self, 8, p => p.FireBeginSheet(Args(info))),
        EndSheet = (self, info) => Fire(self, 16, p => p.FireEndSheet(Args(info))),
    }));

    internal static MgDwfMetadataManagerReactor* Create(Publisher publisher)
    {
        var reactor = Host.New<MgDwfMetadataManagerReactor>();
        reactor->m_base.m_vtbl = s_vtbl;
        reactor->m_publisher = MgReactor.NewPublisherHandle(publisher);
        return reactor;
    }

    internal static void Delete(MgDwfMetadataManagerReactor* reactor)
    {
        MgReactor.FreePublisherHandle(reactor->m_publisher);
        Module1.gcrxRelease((GcRxObject*)reactor);
    }

    private static void Fire(GcDMMReactor* self, int eventType, Action<Publisher> fire)
    {
        var reactor = (MgDwfMetadataManagerReactor*)self;
        MgReactor.Fire(reactor->m_publisher, reactor->m_events, eventType, fire);
    }

    private static PublishSheetEventArgs Args(GcDMMSheetReactorInfo* info)
    {
        // The host's integer fields are cast straight to the enums, and the database is wrapped
        // without ownership.
        return new PublishSheetEventArgs((IntPtr)info, (PlotRotation)info->m_plotRotation, (PlotPaperUnit)info->m_plotPaperUnit,
            new PlotLogger((IntPtr)info->m_plotLogger, false), (PlotType)info->m_plotType,
            new Database((IntPtr)info->m_database, false), new ObjectId((IntPtr)info->m_layout));
    }

    private static PublishEntityEventArgs Args(GcDMMEntityReactorInfo* info)
    {
        // The entity's unique id is copied into a managed string, and the entity and logger
        // wrappers do not own what they wrap.
        return new PublishEntityEventArgs((IntPtr)info, new Entity((IntPtr)info->m_entity, false),
            new PlotLogger((IntPtr)info->m_plotLogger, false), info->m_cancelled != 0, new string(info->m_uniqueId),
            new ObjectId(info->m_effectiveBlockLayerId));
    }
}

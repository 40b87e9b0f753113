/*
 * The native reactor that a Document registers with the host while any of its events has a
 * handler. m_events holds the reactorAddRef values of those events; the host reports each event
 * of the document through Notify, which calls the Document's matching Fire method.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvania.Renvevel.ApplicationServices;

internal struct CDocumentReactor
{
    public IntPtr m_document;
    public long m_events;

    internal void Notify(long eventValue, EventArgs e)
    {
        if ((m_events & eventValue) == 0)
            return;
        var doc = (Document)GCHandle.FromIntPtr(m_document).Target;
        switch (eventValue)
        {
            case 2: doc.FireCommandFailed((CommandEventArgs)e); break;
            case 4: doc.FireCommandCancelled((CommandEventArgs)e); break;
            case 8: doc.FireCommandEnded((CommandEventArgs)e); break;
            case 16: doc.FireCommandWillStart((CommandEventArgs)e); break;
            case 32: doc.FireUnknownCommand((UnknownCommandEventArgs)e); break;
            case 64: doc.FireLispCancelled(e); break;
            case 128: doc.FireLispWillStart((LispWillStartEventArgs)e); break;
            case 256: doc.FireBeginDocumentClose((DocumentBeginCloseEventArgs)e); break;
            case 512: doc.FireLispEnded(e); break;
            case 1024: doc.FireCloseAborted(e); break;
            case 2048: doc.FireCloseWillStart(e); break;
            case 4096: doc.FireImpliedSelectionChanged(e); break;
            case 8192: doc.FireBeginDwgOpen((DrawingOpenEventArgs)e); break;
            case 16384: doc.FireEndDwgOpen((DrawingOpenEventArgs)e); break;
            case 32768: doc.FireViewChanged(e); break;
            case 65536: doc.FireLayoutSwitched((LayoutSwitchedEventArgs)e); break;
            case 131072: doc.FireLayoutSwitching((LayoutSwitchingEventArgs)e); break;
            case 262144: doc.FireModelessOperationWillStart((ModelessOperationEventArgs)e); break;
            case 524288: doc.FireModelessOperationEnded((ModelessOperationEventArgs)e); break;
        }
    }
}

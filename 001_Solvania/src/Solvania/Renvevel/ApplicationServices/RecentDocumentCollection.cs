/*
 * Presents the native list of recent documents as a read-only observable collection for binding.
 * Each refresh clears and rebuilds an inner ObservableCollection from a RecentDocumentIterator.
 * Native notifications arrive through the internal On* methods: add, move-to-front, save, remove
 * and pin-change notifications trigger a full refresh, while a close only raises DocumentClosed.
 * Setting UsePinnedItems also refreshes, passing the new flag to the iterator. The static Instance
 * is created lazily as the intended single entry point, and Dispose only clears the native reactor
 * and map pointers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Runtime;
using Solvania.Renvevel.Internal;


namespace Solvania.Renvevel.ApplicationServices
{
    [System.Reflection.DefaultMember("Item")]
    public sealed partial class RecentDocumentCollection : ReadOnlyObservableCollection<RecentDocument>, IDisposable
    {
        /// <summary>
        /// These multicast delegates back the custom event accessors below, and null means the
        /// event has no subscribers.
        /// </summary>
        private DocumentClosedEventHandler m_documentClosedEvent;
        private DocumentPinStateChangedEventHandler m_documentPinStateChangedEvent;
        private bool m_bUsePinnedItems;
        private unsafe RecentDocumentReactor* m_pReactor;
        static private RecentDocumentCollection m_instance = null;
        private ObservableCollection<RecentDocument> m_observableCollection;
        private unsafe std.map* m_pMap;


        /// <summary>
        /// Rebuilds the list from scratch and keeps the iterator's order. Observers first see a
        /// Reset notification from Clear, then one Add notification per item.
        /// </summary>
        internal unsafe void RefreshCollection()
        {
            m_observableCollection.Clear();

            Module1.ClearMap((std.tree*)m_pMap);

            RecentDocumentIterator it = new RecentDocumentIterator(UsePinnedItems);
            // The first MoveNext guards the do/while, so an empty source leaves the list empty.
            if (it.MoveNext())
            {
                do
                {
                    // Null items from the iterator are skipped, so the list never holds null
                    // entries.
                    if (it.Current != null)
                    {
                        m_observableCollection.Add((RecentDocument)it.Current);
                    }
                }
                while (it.MoveNext());
            }

            // Keeps this object alive until the native map and iterator work has finished.
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Raises DocumentClosed without refreshing the list. When the pointer is null or there are
        /// no subscribers, nothing happens.
        /// </summary>
        internal unsafe void OnDocumentClosed(GcApRecentDocument* pRecentDoc)
        {
            if ((pRecentDoc != null) && (m_documentClosedEvent != null))
            {
                DocumentClosedEventArgs args = new DocumentClosedEventArgs(this.GetRecentDocument(pRecentDoc));
                m_documentClosedEvent(this, args);
            }
	    }

        internal unsafe void OnDocumentPinStateChanged(GcApRecentDocument* pRecentDoc)
        {
            if (pRecentDoc != null)
            {
                // The list is refreshed before the event is raised, so handlers already see the
                // updated pin order.
                this.RefreshCollection();
                if (m_documentPinStateChangedEvent != null)
                {
                    DocumentPinStateChangedEventArgs args = new DocumentPinStateChangedEventArgs(this.GetRecentDocument(pRecentDoc));
                    m_documentPinStateChangedEvent(this, args);
                }
            }
        }

        internal unsafe void OnDocumentMovedToFront(GcApRecentDocument* pRecentDoc)
        {
            if (pRecentDoc != null)
            {
                this.RefreshCollection();
            }
        }

        internal unsafe void OnDocumentAdded(GcApRecentDocument* pRecentDoc)
        {
            if (pRecentDoc != null)
            {
                this.RefreshCollection();
            }
        }

        internal unsafe void OnDocumentRemoved(GcApRecentDocument* pRecentDoc)
        {
            if (pRecentDoc != null)
            {
                // The list is rebuilt first, and only then is RemoveDocument given the same native
                // pointer.
                this.RefreshCollection();
                this.RemoveDocument(pRecentDoc);
            }
        }

        internal unsafe void OnDocumentSaved(GcApRecentDocument* pRecentDoc)
        {
            if (pRecentDoc != null)
            {
                this.RefreshCollection();
            }
        }

        /// <summary>
        /// Only clears the two native pointers, and only when disposing is true. It frees neither
        /// pointer and leaves the list and the event handlers as they are.
        /// </summary>
        protected unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.m_pReactor = null;
                this.m_pMap = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
            global::System.GC.KeepAlive(this);
        }
        
        /////////////////////////////////////////////////////////////////////////
        /// <value>
        /// Gets or sets if pinned documents should be used in the collection
        /// </value>
        public bool UsePinnedItems
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
                get { return m_bUsePinnedItems; }
            [param: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
                set 
                {
                    this.m_bUsePinnedItems = value;
                    this.RefreshCollection();
                }
        }

        /////////////////////////////////////////////////////////////////////////
        /// <value>
        /// Gets an instance the RecentDocumentCollection class. Consumers should 
        /// only use this instance and never instantiate an instance of the class. 
        /// </value>
        public static RecentDocumentCollection Instance
        {
            // The first call builds the instance and fills it with one refresh. Later calls return
            // that same object without refreshing, and no lock guards creation.
            get
            {
                if (m_instance == null)
                {
                    m_instance = new RecentDocumentCollection(new ObservableCollection<RecentDocument>());
                    m_instance.RefreshCollection();
                }
                return m_instance;
            }
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Raised when the Pin State of the recent document is changed
        /// </summary>
        public event DocumentPinStateChangedEventHandler DocumentPinStateChanged
        {
            add
            {
                // Delegate.Combine with a null target returns the new handler itself, so the first
                // subscription needs no special case. Delegate.Remove of the last handler returns
                // null, which the On* methods test before raising.
                m_documentPinStateChangedEvent = (DocumentPinStateChangedEventHandler)System.Delegate.Combine(m_documentPinStateChangedEvent, value);
                global::System.GC.KeepAlive(this);
            }
            remove
            {
                m_documentPinStateChangedEvent = (DocumentPinStateChangedEventHandler)System.Delegate.Remove(m_documentPinStateChangedEvent, value);
                global::System.GC.KeepAlive(this);
            }
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Raised when the recent document is closed
        /// </summary>
        public event DocumentClosedEventHandler DocumentClosed
        {
            add
            {
                // Combine and Remove follow the same null rules as DocumentPinStateChanged.
                m_documentClosedEvent = (DocumentClosedEventHandler)System.Delegate.Combine(m_documentClosedEvent, value);
                global::System.GC.KeepAlive(this);
            }
            remove
            {
                m_documentClosedEvent = (DocumentClosedEventHandler)System.Delegate.Remove(m_documentClosedEvent, value);
                global::System.GC.KeepAlive(this);
            }
        }


    }
}

/*
 * The rest of RecentDocumentCollection: building it over its inner list with the native reactor
 * and map, and the map from the host's recent documents to the wrappers in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Solvania.Renvevel.ApplicationServices
{
    public sealed partial class RecentDocumentCollection
    {
        private unsafe RecentDocumentCollection(ObservableCollection<RecentDocument> list)
            : base(list)
        {
            m_observableCollection = list;
            m_pMap = (std.map*)Marshal.AllocHGlobal(sizeof(std.map));
            m_pMap->m_tree.m_entries = GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<IntPtr, RecentDocument>()));
            m_pReactor = (RecentDocumentReactor*)Marshal.AllocHGlobal(sizeof(RecentDocumentReactor));
            m_pReactor->m_collection = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            Module1.gcapRecentDocAddReactor(m_pReactor);
        }

        private unsafe Dictionary<IntPtr, RecentDocument> Map
        {
            get { return m_pMap == null ? null : (Dictionary<IntPtr, RecentDocument>)GCHandle.FromIntPtr(m_pMap->m_tree.m_entries).Target; }
        }

        /// <summary>
        /// The wrapper in the list for a host document, or a new one when the list does not hold it.
        /// </summary>
        private unsafe RecentDocument GetRecentDocument(GcApRecentDocument* pRecentDoc)
        {
            Dictionary<IntPtr, RecentDocument> map = Map;
            if (map != null && map.TryGetValue((IntPtr)pRecentDoc, out RecentDocument doc))
                return doc;
            doc = null;
            foreach (RecentDocument item in m_observableCollection)
                if (item.m_imp == (IntPtr)pRecentDoc)
                    doc = item;
            doc = doc ?? new RecentDocument(pRecentDoc);
            if (map != null)
                map[(IntPtr)pRecentDoc] = doc;
            return doc;
        }

        private unsafe void RemoveDocument(GcApRecentDocument* pRecentDoc)
        {
            Map?.Remove((IntPtr)pRecentDoc);
        }
    }
}

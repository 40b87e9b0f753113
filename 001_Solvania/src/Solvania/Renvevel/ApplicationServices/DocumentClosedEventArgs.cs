/*
 * Event data naming the recent document that was closed. The document is stored at construction
 * and returned as is.
 */
using System;

namespace Solvania.Renvevel.ApplicationServices
{
    public sealed  class DocumentClosedEventArgs : EventArgs
    {
        private RecentDocument mDocument;

        /// <summary>
        /// The constructor is internal, so only this library creates instances, as OnDocumentClosed
        /// does.
        /// </summary>
        internal DocumentClosedEventArgs(RecentDocument doc)
        {
            mDocument = doc;
        }

        public RecentDocument RecentDocument
        {
            get
            {
                return mDocument;
            }
        }
    }
}

/*
 * Event data for a recent document whose pin state has changed. Both the constructor and the
 * RecentDocument getter throw NotImplementedYet, so no value can be created or read through them.
 */
using System;
using Solvania.Renvevel.Colors;
using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.Internal;
using Solvania.Renvevel.Runtime;
using Solvania.Renvevel.Windows;
using Exception = Solvania.Renvevel.Runtime.Exception;

namespace Solvania.Renvevel.ApplicationServices
{
    public sealed class DocumentPinStateChangedEventArgs : EventArgs
    {
        internal DocumentPinStateChangedEventArgs(RecentDocument doc)
        {
            // The doc argument is never stored, because the constructor throws before any field
            // could be set.
            throw new Exception(ErrorStatus.NotImplementedYet);
        }

        public RecentDocument RecentDocument
        {
            get
            {
                throw new Exception(ErrorStatus.NotImplementedYet);
            }
        }
    }
}

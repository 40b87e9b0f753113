/*
 * The rest of Publisher: its native reactors. The first event of a group that gets a handler makes
 * the group's reactor and registers it with the host; each event sets its number as a bit in the
 * reactor, and when the last bit is cleared the reactor is unregistered and released.
 */
namespace Solvania.Renvevel.Publishing;

public sealed partial class Publisher
{
    private unsafe void addPublishEvent(int eventType)
    {
        if (m_publishReactor == null)
        {
            m_publishReactor = MgPublishReactor.Create(this);
            Module1.gcplAddPublishReactor(&m_publishReactor->m_base);
        }
        m_publishReactor->m_events |= eventType;
    }

    private unsafe void removePublishEvent(int eventType)
    {
        if (m_publishReactor == null)
            return;
        m_publishReactor->m_events &= ~eventType;
        if (m_publishReactor->m_events == 0)
        {
            Module1.gcplRemovePublishReactor(&m_publishReactor->m_base);
            MgPublishReactor.Delete(m_publishReactor);
            m_publishReactor = null;
        }
    }

    private unsafe void addPublishUIEvent(int eventType)
    {
        if (m_publishUIReactor == null)
        {
            m_publishUIReactor = MgPublishUIReactor.Create(this);
            Module1.gcplAddPublishUIReactor(&m_publishUIReactor->m_base);
        }
        m_publishUIReactor->m_events |= eventType;
    }

    private unsafe void removePublishUIEvent(int eventType)
    {
        if (m_publishUIReactor == null)
            return;
        m_publishUIReactor->m_events &= ~eventType;
        if (m_publishUIReactor->m_events == 0)
        {
            Module1.gcplRemovePublishUIReactor(&m_publishUIReactor->m_base);
            MgPublishUIReactor.Delete(m_publishUIReactor);
            m_publishUIReactor = null;
        }
    }

    private unsafe void addDwfMetadataManagerReactorEvent(int eventType)
    {
        if (m_dwfMetadataManagerReactor == null)
        {
            m_dwfMetadataManagerReactor = MgDwfMetadataManagerReactor.Create(this);
            Module1.gcplAddDMMReactor(&m_dwfMetadataManagerReactor->m_base);
        }
        m_dwfMetadataManagerReactor->m_events |= eventType;
    }

    private unsafe void removeDwfMetadataManagerReactorEvent(int eventType)
    {
        if (m_dwfMetadataManagerReactor == null)
            return;
        m_dwfMetadataManagerReactor->m_events &= ~eventType;
        if (m_dwfMetadataManagerReactor->m_events == 0)
        {
            Module1.gcplRemoveDMMReactor(&m_dwfMetadataManagerReactor->m_base);
            MgDwfMetadataManagerReactor.Delete(m_dwfMetadataManagerReactor);
            m_dwfMetadataManagerReactor = null;
        }
    }
}

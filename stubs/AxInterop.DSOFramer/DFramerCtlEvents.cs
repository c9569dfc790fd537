// Stand-in for the Office document frame ActiveX wrapper (AxDSOFramer). The callers name only
// these two event argument types, in handlers that nothing subscribes; no frame control is hosted.
namespace AxDSOFramer
{
    public class _DFramerCtlEvents_OnActivationChangeEvent
    {
    }

    public class _DFramerCtlEvents_OnDocumentOpenedEvent
    {
    }
}

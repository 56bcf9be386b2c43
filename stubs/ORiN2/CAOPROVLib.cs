// Stand-in for the ORiN2 SDK (DENSO), which no registry serves: the event interface of a provider's controller.
namespace CAOPROVLib
{
    /// <summary>
    /// The events that a controller sends to the CAO engine.
    /// </summary>
    public interface _ICaoProvControllerEvents
    {
        void OnMessage(object pICaoMess);
    }

    /// <summary>
    /// Handler of the OnMessage event.
    /// </summary>
    public delegate void _ICaoProvControllerEvents_OnMessageEventHandler(object pICaoMess);
}

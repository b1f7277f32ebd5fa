/*
 * A network command run through the NetworkManager queue. prepare subscribes to the communicator's
 * completion event and encodes inputData through the connector. On completion the command reads
 * the raw response, decodes it into outputData and raises its own completion event. Subclasses
 * supply parse, and communicator and connector must be set before prepare runs.
 */
using System;
using System.Collections;

public class BaseServerCommand : EventDispatcher, INetworkCommand  {
    protected object outputData;
    protected INetworkConnector connector;
    protected Hashtable inputData = new Hashtable();

    public INetworkCommunicator communicator { get; set; }

    public void execute() {
        NetworkManager.Instance.execute(this);
    }

    public object prepare() {
        communicator.addEventListener("Event_Complete", onCompleteLoading);
        return connector.encode(inputData);
    }

    public void onCompleteLoading(object target) {
        // Unsubscribing first means a later completion on the same communicator does not run this
        // handler again.
        communicator.removeEventListener("Event_Complete", onCompleteLoading);
        object rowData = communicator.receive();
        outputData = connector.decode(rowData);
        dispatchEvent("Event_Complete");
    }

    public virtual void parse() {
        throw new Exception("This method should been overrided by child");
    }
}

/*
 * Runs network commands one at a time in arrival order. execute queues a command and starts it
 * only when none is in flight. On the command's completion event the manager parses it, clears the
 * current command and starts the next one.
 */
using System.Collections.Generic;

public class NetworkManager : SingletonMonoBehaviour<NetworkManager> {
    private INetworkCommand currentCommand;
    private Queue<INetworkCommand> commands = new Queue<INetworkCommand>();

    public void execute(INetworkCommand command) {
        commands.Enqueue(command);
        if (currentCommand==null) {
            start();
        }
    }

    private void start() {
        if (commands.Count==0) return;

        currentCommand = commands.Dequeue();
        currentCommand.addEventListener("Event_Complete", onCommandResponceReceived);

        object requestData = currentCommand.prepare();
        StartCoroutine(currentCommand.communicator.send(requestData));
    }

    private void onCommandResponceReceived(object target) {
        currentCommand.removeEventListener("Event_Complete", onCommandResponceReceived);

        currentCommand.parse();
        // Cleared before start so the next queued command can begin; if the queue is empty it
        // stays null, and the next execute starts immediately.
        currentCommand = null;
        start();
    }
}

/*
 * Holds the handler list for one event name; EventDispatcher keeps one connector per name and
 * finds it by key.
 */
using System.Collections.Generic;


public class EventHandlerConnector {
    public  string key;
    private List<eventHandler> items = new List<eventHandler>();

    public EventHandlerConnector(string key) {
        this.key = key;
    }

	public void add(eventHandler item) {
        items.Add(item);
    }

	public void remove(eventHandler item) {
        items.Remove(item);
    }

	/// <summary>
	/// Returns the live list, not a copy; dispatchEvent copies it before invoking the handlers.
	/// </summary>
	public List<eventHandler> get() {
        return items;
    }

	public eventHandler getAt(int index) {
        return items[index];
    }
}

/// <summary>
/// Listener callback for IEventDispatcher events, taking one object argument.
/// </summary>
public delegate void eventHandler(object target);

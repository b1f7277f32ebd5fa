/// <summary>
/// Wraps starting a spell creation as a command: Execute calls StartCreateSpell with the spell type
/// id and the three-argument callback, and UnExecute reports only the stored error id.
/// </summary>
public class ServerStartCreateSpellCommand : ICommand {
    int spell_type_id;
    WWWResult result;
    System.Action<int, int, double> callback;

    public ServerStartCreateSpellCommand(int spell_type_id,
                                       System.Action<int, int, double> callback,
                                       WWWResult result)
    {
        this.spell_type_id = spell_type_id;
        this.result = result;
        this.callback = callback;
    }

    public void Execute()
    {
        SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreateSpell(spell_type_id, callback);
    }

    public void UnExecute()
    {
        // Receivers of this callback must accept -1 in both later slots.
        callback.Invoke(result.error.id, -1, -1);
    }
}

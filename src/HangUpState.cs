/// <summary>
/// Base for hang-up states: holds the machine, and a false DoAction makes SetState fall back to
/// IDLE.
/// </summary>
public abstract class HangUpState
{
    protected HangUpMachine machine { get; private set; }
    public HangUpState(HangUpMachine mac) { machine = mac; }
    public virtual void Enter(HangUpMachine.HangUPType state) { }
    public virtual void Exit() { }
    public abstract bool DoAction();
}

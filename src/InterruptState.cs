/*
 * Ends the hang-up machine as soon as it runs.
 */
using UnityEngine;

public class InterruptState : HangUpState
{
    public InterruptState(HangUpMachine mac) : base(mac) { }

    public override bool DoAction()
    {
        machine.EndState();
        return true;
    }
}

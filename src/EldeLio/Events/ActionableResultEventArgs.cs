/*
 * Carries an FSM actionable history result and whether it was accepted.
 */
using EldeLio.Models.FsmObjects;

namespace EldeLio.Events
{
    public class ActionableResultEventArgs
    {
        public FsmActionableHistory Result;
        public bool Accepted { get; set; }
    }
}

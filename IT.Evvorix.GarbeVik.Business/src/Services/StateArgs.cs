using System;
using IT.Evvorix.GarbeVik.Business.Services.States;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public class StateArgs : EventArgs
    {
        /// <summary>
        /// Gets the previous state.
        /// </summary>
        /// <value>The previous state.</value>
        public IState PreviousState { get; private set; }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The state.</value>
        public IState State { get; private set; }

        /// <summary>
        /// PreviousState is null on the first transition, and State is null when the service is
        /// torn down.
        /// </summary>
        public StateArgs(IState prevState, IState newState)
        {
            PreviousState = prevState;
            State = newState;
        }
    }
}

using System;

namespace RenlaVan.Interfaces.Dispatchers
{
    public interface IDispatcher
    {
        /// <summary>
        /// Queues the action and returns at once; actions run one after another in queue order.
        /// </summary>
        void BeginInvoke(Action action);
    }
}

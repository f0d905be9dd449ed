using System;

namespace RenlaVan.Interfaces.Dispose
{
    /// <summary>
    /// Holds disposables so that they can be released in the reverse order of their creation.
    /// </summary>
    public interface IDisposeStack
    {
        /// <summary>
        /// Returns the item itself, so an object can be created and pushed in one expression.
        /// </summary>
        T Push<T>(T item) where T : IDisposable;

        /// <summary>
        /// Disposes the item and takes it off the stack.
        /// </summary>
        void DisposeItem(IDisposable item);

        /// <summary>
        /// Disposes every item, the last pushed first; the stack can be used again afterwards.
        /// </summary>
        void DisposeAll();
    }
}

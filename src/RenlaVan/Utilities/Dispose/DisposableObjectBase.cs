using System;

namespace RenlaVan.Utilities.Dispose
{
    /// <summary>
    /// Everything a derived object pushes on its DisposeStack is released when it is disposed.
    /// </summary>
    public abstract class DisposableObjectBase : IDisposable
    {
        protected DisposeStack DisposeStack { get; } = new DisposeStack();

        public void Dispose() { DisposeStack.Dispose(); }
    }
}

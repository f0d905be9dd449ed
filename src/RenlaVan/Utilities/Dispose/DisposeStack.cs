using System;
using System.Collections.Generic;
using RenlaVan.Interfaces.Dispose;

namespace RenlaVan.Utilities.Dispose
{
    public sealed class DisposeStack : IDisposeStack, IDisposable
    {
        private readonly List<IDisposable> Items = new List<IDisposable>();

        public IDisposeStack DisposeStackItf => this;

        public T Push<T>(T item) where T : IDisposable
        {
            lock (Items)
            {
                Items.Add(item);
            }

            return item;
        }

        public void DisposeItem(IDisposable item)
        {
            lock (Items)
            {
                var index = Items.LastIndexOf(item);
                if (index >= 0)
                {
                    Items.RemoveAt(index);
                }
            }

            item.Dispose();
        }

        /// <summary>
        /// Items are taken off one at a time and disposed outside the lock, so an item may call
        /// DisposeItem or Push on this stack while it is being disposed.
        /// </summary>
        void IDisposeStack.DisposeAll()
        {
            while (true)
            {
                IDisposable item;
                lock (Items)
                {
                    if (Items.Count == 0)
                    {
                        return;
                    }

                    item = Items[Items.Count - 1];
                    Items.RemoveAt(Items.Count - 1);
                }

                item.Dispose();
            }
        }

        public void Dispose() { DisposeStackItf.DisposeAll(); }
    }
}

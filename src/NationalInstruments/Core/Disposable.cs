using System;
using System.Threading;

namespace NationalInstruments.Core
{
    /// <summary>
    /// Provides a disposable object.
    /// </summary>
    [Serializable]
    public class Disposable : IDisposable
    {
        /// <summary>
        /// Non-zero indicates this object has been disposed.
        /// </summary>
        /// <remarks>
        /// This value must remain an int to be used with Interlocked as an atomic operation.
        /// </remarks>
        private int _disposed;

        /// <summary>
        /// Tracks the lifetime of an object that requires a defined and deterministic cleanup.
        /// </summary>
        protected Disposable()
        {
            // 0 means not yet disposed; Dispose(bool) changes it to 1 atomically.
            _disposed = 0;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Disposable" /> class.
        /// </summary>
        /// <remarks>
        /// Anything with a finalize method will cause significant overhead in both performance and throughput.
        /// </remarks>
        ~Disposable()
        {
            // The finalizer passes false, so only unmanaged cleanup runs on this path.
            Dispose(false);
        }

        /// <summary>
        /// Gets a value indicating whether the object has been disposed.
        /// </summary>
        /// <value>
        /// True, if the object has been disposed.
        /// </value>
        public bool IsDisposed
        {
            // After disposal the value is 1, the only value Dispose(bool) ever stores.
            get { return _disposed == 1; }
        }

        /// <summary>
        /// Releases any resources held by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed only after cleanup finishes; if cleanup throws, the
            // finalizer still runs but returns early because the flag is already set.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether the caller is directly invoking this method.
        /// If <c>true</c>, this method is being run in response to a call to <see cref="Dispose()" />;
        /// otherwise, the class's finalizer has initiated this method's call.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Only dispose the resource once per instance.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
                return;

            // Managed cleanup runs only on an explicit Dispose; unmanaged cleanup runs on either
            // path.
            if (disposing)
                DisposeManagedResources();
            DisposeUnmanagedResources();
        }

        /// <summary>
        /// If the object has been disposed, this method will throw an <see cref="ObjectDisposedException" />.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            // For derived members that must not run after disposal.
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        /// <summary>
        /// Releases any managed resources held by this object.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }

        /// <summary>
        /// Releases any unmanaged resources held by this object.
        /// </summary>
        protected virtual void DisposeUnmanagedResources()
        {
        }
    }
}

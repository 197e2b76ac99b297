using System;

namespace NationalInstruments.Core
{
    /// <summary>
    /// Provides extension methods that assist in the disposal of objects.
    /// </summary>
    public static class DisposableHelpers
    {
        /// <summary>
        /// Disposes the object referenced if it is not null.
        /// </summary>
        /// <param name="disposable">An object that implements <see cref="IDisposable"/>.</param>
        public static void DisposeIfNotNull(this IDisposable disposable)
        {
            // A null reference is ignored rather than throwing.
            if (disposable != null)
                disposable.Dispose();
        }
    }
}

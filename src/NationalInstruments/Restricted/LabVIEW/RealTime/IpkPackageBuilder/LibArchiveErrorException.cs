/*
 * Carries libarchive failures as a serializable exception. Its message names the failing native
 * entry point and gives libarchive's own error text for the archive handle.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    [Serializable]
    public class LibArchiveErrorException : Exception
    {
        public static void CreateAndThrowException(IntPtr archive, MethodInfo methodInfo)
        {
            // Uses the DllImport EntryPoint when the method has one, and otherwise the managed
            // method name; a method Foo with no such attribute yields "libarchive error in Foo:
            // ...".
            var attribute = methodInfo.GetCustomAttributes(typeof(System.Runtime.InteropServices.DllImportAttribute)).FirstOrDefault() as System.Runtime.InteropServices.DllImportAttribute;

            throw CreateExceptionFromArchive(archive, attribute != null ? attribute.EntryPoint : methodInfo.Name);
        }

        private static LibArchiveErrorException CreateExceptionFromArchive(IntPtr archive, string entryPoint)
        {
            // The error text is read as an ANSI string from the pointer that
            // NativeMethods.ArchiveErrorString returns for the handle.
            var error = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(NativeMethods.ArchiveErrorString(archive));
            return new LibArchiveErrorException(string.Format(CultureInfo.InvariantCulture, "libarchive error in {0}: {1}", entryPoint, error));
        }

        public LibArchiveErrorException()
            : this("libarchive error")
        {}

        public LibArchiveErrorException(string message)
            : base(message)
        {}

        public LibArchiveErrorException(string message, Exception innerException)
            : base(message, innerException)
        {}

        /// <summary>
        /// Needed by the [Serializable] pattern to rebuild the exception when it is deserialized.
        /// </summary>
        protected LibArchiveErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }
}

/*
 * Binds .NET calls to the libarchive C library so that code can build archives, such as
 * gzip-compressed pax tar files or BSD ar files, and read or extract existing ones. Writing
 * follows libarchive's order: create a writer, choose filter and format, open the file, then for
 * each entry create it, set its fields, write the header and data, and free it, and finally close
 * and free the writer. Reading creates a reader, enables all filters and formats, opens the file,
 * and loops over headers, either skipping data or copying blocks into a disk writer. Status codes
 * and error text come from ArchiveErrno and ArchiveErrorString.
 */
using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    static class NativeMethods
    {
        /// <summary>
        /// Off Windows, "archive.dll" is loaded as Debian's libarchive13, libarchive.so.13, so the
        /// DllImport lines below keep their Windows name.
        /// </summary>
        static NativeMethods()
        {
            // The resolver is registered once for the whole assembly, and a second registration
            // throws. Returning IntPtr.Zero for any other name, or on Windows, leaves the default
            // probing in place.
            NativeLibrary.SetDllImportResolver(typeof(NativeMethods).Assembly, (libraryName, assembly, searchPath) =>
                libraryName == "archive.dll" && !OperatingSystem.IsWindows() ? NativeLibrary.Load("libarchive.so.13") : IntPtr.Zero);
        }

        /// <summary>
        /// Returns a native writer handle that must be released with ArchiveWriteFree. The int
        /// results below are libarchive status codes, with 0 for success and negative values for
        /// warnings or failures.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_new", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveWriteNew();

        [DllImport("archive.dll", EntryPoint = "archive_write_add_filter_gzip", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteAddFilterGZip(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_write_set_format_pax_restricted", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteSetFormatPaxRestricted(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_write_set_format_ar_bsd", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteSetFormatArBsd(IntPtr archive);

        /// <summary>
        /// Filter and format must be chosen before this call. BestFitMapping = false stops
        /// characters that cannot be mapped from being swapped for look-alikes in the marshalled
        /// path.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_open_filename", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        internal static extern int ArchiveWriteOpenFileName(IntPtr archive, [System.Runtime.InteropServices.In, MarshalAs(UnmanagedType.LPStr)]string destFileName);

        /// <summary>
        /// Each entry is owned by the caller and is freed with ArchiveEntryFree once its header has
        /// been written.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_new", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveEntryNew();

        [DllImport("archive.dll", EntryPoint = "archive_entry_set_pathname", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        internal static extern void ArchiveEntrySetPathName(IntPtr archiveEntry, [System.Runtime.InteropServices.In, MarshalAs(UnmanagedType.LPStr)]string pathName);

        /// <summary>
        /// Set the size before ArchiveWriteHeader, because tar and ar headers record it and the
        /// data written afterwards should match it.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_set_size", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetSize(IntPtr archiveEntry, long statSize);

        /// <summary>
        /// Takes the file-type bits of a stat mode, such as libarchive's AE_IFREG for a regular
        /// file or AE_IFDIR for a directory.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_set_filetype", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetFileType(IntPtr archiveEntry, uint fileType);

        /// <summary>
        /// Takes numeric permission bits, so an octal string such as "0775" must be parsed in base
        /// 8, giving 509; parsing it as decimal would give 775 and the wrong bits.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_set_perm", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetPerm(IntPtr archiveEntry, ushort filePermissions);

        [DllImport("archive.dll", EntryPoint = "archive_entry_set_uname", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        internal static extern void ArchiveEntrySetUName(IntPtr archiveEntry, [System.Runtime.InteropServices.In, MarshalAs(UnmanagedType.LPStr)]string fileOwner);

        [DllImport("archive.dll", EntryPoint = "archive_entry_set_gname", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        internal static extern void ArchiveEntrySetGName(IntPtr archiveEntry, [System.Runtime.InteropServices.In, MarshalAs(UnmanagedType.LPStr)]string fileGroup);

        /// <summary>
        /// Times are seconds since the Unix epoch plus a nanosecond part.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_set_mtime", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetMTime(IntPtr archiveEntry, long seconds, int nanoseconds);

        [DllImport("archive.dll", EntryPoint = "archive_entry_set_atime", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetATime(IntPtr archiveEntry, long seconds, int nanoseconds);

        [DllImport("archive.dll", EntryPoint = "archive_entry_set_ctime", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntrySetCTime(IntPtr archiveEntry, long seconds, int nanoseconds);

        /// <summary>
        /// Writes the metadata of an entry whose fields are already set; its data must be written
        /// after this and before the next header.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_header", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteHeader(IntPtr archive, IntPtr archiveEntry);

        /// <summary>
        /// The buffer is raw memory, so managed data must stay pinned for the duration of the call.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_data", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteData(IntPtr archive, IntPtr buffer, uint length);

        [DllImport("archive.dll", EntryPoint = "archive_entry_free", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ArchiveEntryFree(IntPtr archiveEntry);

        /// <summary>
        /// Closing flushes the remaining output, including the compression trailer;
        /// ArchiveWriteFree still has to be called afterwards to release the handle.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_close", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteClose(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_write_free", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteFree(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_read_new", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveReadNew();

        [DllImport("archive.dll", EntryPoint = "archive_read_support_filter_all", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadSupportFilterAll(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_read_support_format_all", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadSupportFormatAll(IntPtr archive);

        /// <summary>
        /// blockSize is the read chunk size in bytes, for example 10240.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_read_open_filename", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false)]
        internal static extern int ArchiveReadOpenFileName(IntPtr archive, [System.Runtime.InteropServices.In, MarshalAs(UnmanagedType.LPStr)]string fileName, uint blockSize);

        /// <summary>
        /// Returns 1 (ARCHIVE_EOF) when no entries remain. The entry pointer belongs to the reader
        /// and stays valid only until the next call, so it must not be freed.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_read_next_header", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadNextHeader(IntPtr archive, ref IntPtr archiveEntry);

        /// <summary>
        /// Returns a pointer to a string owned by the entry; copy it with a Marshal string helper
        /// and do not free it.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_pathname", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveEntryPathName(IntPtr archiveEntry);

        /// <summary>
        /// Discards the current entry's data so the next ArchiveReadNextHeader can proceed without
        /// reading it.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_read_data_skip", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadDataSkip(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_read_free", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadFree(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_errno", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveErrno(IntPtr archive);

        /// <summary>
        /// The message pointer belongs to the archive handle and is only meaningful after a call on
        /// that handle has failed.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_error_string", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveErrorString(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_read_support_compression_all", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadSupportCompressionAll(IntPtr archive);

        /// <summary>
        /// Creates a writer that turns entries into files and directories on disk, used as the
        /// target when extracting.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_disk_new", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveWriteDiskNew();

        [DllImport("archive.dll", EntryPoint = "archive_write_disk_set_options", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteDiskSetOptions(IntPtr archive, int flags);

        /// <summary>
        /// Lets the disk writer map user and group names in entries to local ids.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_disk_set_standard_lookup", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteDiskSetStandardLookup(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_entry_size", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long ArchiveEntrySize(IntPtr archiveEntry);

        /// <summary>
        /// Completes the current entry on a disk writer, applying metadata such as permissions and
        /// times once its data is in place.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_write_finish_entry", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteFinishEntry(IntPtr archive);

        [DllImport("archive.dll", EntryPoint = "archive_read_close", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadClose(IntPtr archive);

        /// <summary>
        /// Each call returns a block owned by the reader, its size, and its offset within the
        /// entry, and returns 1 (ARCHIVE_EOF) when the entry has no more data. Passing the same
        /// buffer, size and offset to ArchiveWriteDataBlock copies the entry to disk, holes
        /// included.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_read_data_block", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveReadDataBlock(IntPtr archive, ref IntPtr buffer, ref UIntPtr size, ref long offset);

        [DllImport("archive.dll", EntryPoint = "archive_write_data_block", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ArchiveWriteDataBlock(IntPtr archive, IntPtr buffer, uint size, long offset);

        /// <summary>
        /// The name getters return pointers owned by the entry, valid only until the reader moves
        /// on.
        /// </summary>
        [DllImport("archive.dll", EntryPoint = "archive_entry_uname", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveEntryUName(IntPtr archiveEntry);

        [DllImport("archive.dll", EntryPoint = "archive_entry_gname", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ArchiveEntryGName(IntPtr archiveEntry);

        [DllImport("archive.dll", EntryPoint = "archive_entry_perm", CallingConvention = CallingConvention.Cdecl)]
        internal static extern ushort ArchiveEntryPerm(IntPtr archiveEntry);
    }
}

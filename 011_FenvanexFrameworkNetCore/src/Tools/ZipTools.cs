using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;


namespace Fenvanex.Framework.Net.Core.Tools
{
    public static class ZipTools
    {
        /// <summary>
        /// Extract a compressed archive file
        /// </summary>
        /// <param name="archiveFilenameIn">Archive to extract</param>
        /// <param name="outFolder">Destination folder</param>
        public static void ExtractZipFile(string archiveFilenameIn, string outFolder)
        {
            // The whole archive is loaded into memory only to probe which code page decodes it
            // without error; entry names are then read with the chosen encoding.
            byte[] bytes = File.ReadAllBytes(archiveFilenameIn);
            Encoding encoding;

            // Auto detection of entries encoding

            // remark 1 : we can't use Encoding.GetEncodings().First(...) , encoding must be build from integer which won't return the same value if not let empty (see doc)

            if (MatchesEncoding(Encoding.UTF8.CodePage, bytes))
                encoding = Encoding.UTF8;

            else if (MatchesEncoding(850, bytes))
                encoding = Encoding.GetEncoding(850);

            else if (MatchesEncoding(Encoding.ASCII.CodePage, bytes))
                encoding = Encoding.ASCII;

            else
                encoding = Encoding.Default;

            // An empty folder resolves to the current directory; the full path is needed so the
            // containment check below compares absolute paths.
            string baseFolder = Path.GetFullPath(outFolder == string.Empty ? "." : outFolder);

            // A trailing separator stops a sibling folder sharing the same prefix (e.g. "out" vs
            // "out2") from passing the StartsWith check.
            if (!Path.EndsInDirectorySeparator(baseFolder))
                baseFolder += Path.DirectorySeparatorChar;

            using (ZipArchive archive = ZipFile.Open(archiveFilenameIn, ZipArchiveMode.Read, encoding))
            {
                foreach (var entry in archive.Entries.ToList())
                {
                    // remark 2 : FullName to keep directories names, otherwise we won't be able to create the file

                    string destinationPath = Path.GetFullPath(Path.Combine(baseFolder, ReplaceInvalidChars(entry.FullName)));

                    // Rejects entries whose resolved path leaves the destination, such as names
                    // containing "..", before anything is written.
                    if (!destinationPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                        throw new IOException($"Archive entry '{entry.FullName}' is outside of the destination folder.");

                    string dirName = Path.GetDirectoryName(destinationPath);

                    // GetDirectoryName returns null only for a root path; such an entry is
                    // silently skipped.
                    if (dirName != null)
                    {
                        Directory.CreateDirectory(dirName);

                        // Existing files are overwritten; a directory-only entry (name ending in a
                        // separator) only creates its folder.
                        if (!string.IsNullOrEmpty(entry.Name))
                            entry.ExtractToFile(destinationPath, overwrite: true);
                    }
                }
            }
        }

        /// <summary>
        /// Check if bytes can be correctly decoded into string with the given codepage
        /// </summary>
        /// <param name="codePage">codePage to test</param>
        /// <param name="bytes">bytes to decode</param>
        /// <returns>true if the bytes can be decoded with the codepage</returns>
        private static bool MatchesEncoding(int codePage, byte[] bytes)
        {
            // Any exception, not only fallback failures, counts as a non-match, so an unsupported
            // code page simply falls through to the next candidate.
            try
            {
                Encoding
                    .GetEncoding(codePage, new EncoderExceptionFallback(), new DecoderExceptionFallback())
                    .GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return false;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remove invalid characters from files/directories path
        /// Doesn't remove '/' and '\', otherwise it won't be possible to create the directory
        /// </summary>
        public static string ReplaceInvalidChars(string filename)
        {
            // Separators are kept so nested entry paths still map to subfolders; every other
            // invalid character becomes "_".
            List<char> invalidChars = Path.GetInvalidFileNameChars().ToList();

            invalidChars.Remove('\\');
            invalidChars.Remove('/');

            // Each run of invalid characters is not merged: "a<>b" yields "a__b".
            return string.Join("_", filename.Split(invalidChars.ToArray()));
        }

        /// <summary>
        /// Create a compressed archive from multiple files
        /// </summary>
        /// <param name="basePath">Base path</param>
        /// <param name="filesRelativePaths">Files path</param>
        /// <param name="archiveName">Output file path</param>
        public static void CompressFiles(string basePath, IEnumerable<string> filesRelativePaths, string archiveName)
        {
            // The archive is built in memory first, so the output file is only created once every
            // entry has been written.
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen is true so the memory stream survives disposal of the archive, which
                // is what flushes the central directory.
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    foreach (var filename in filesRelativePaths)
                    {
                        // Null, empty or non-existent paths are skipped without error; the archive
                        // can end up with no entries.
                        if (!string.IsNullOrEmpty(filename))
                        {
                            var filePath = System.IO.Path.Combine(basePath, filename);

                            if (File.Exists(filePath))
                            {
                                byte[] readBytes = File.ReadAllBytes(filePath);

                                using (Stream stream = archive.CreateEntry(filename).Open())
                                    using (Stream readMemoryStream = new MemoryStream(readBytes))
                                        readMemoryStream.CopyTo(stream);
                            }
                        }
                    }
                }

                using (var fileStream = new FileStream(archiveName, FileMode.Create))
                {
                    // Rewind is required because writing the archive leaves the position at the
                    // end.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// Create a compressed archive from a single file
        /// </summary>
        /// <param name="fileFullPath">File full path</param>
        /// <param name="archiveName">Output file path</param>
        public static void CompressFile(string fileFullPath, string archiveName)
        {
            using (var memoryStream = new MemoryStream()) {
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    // A missing file still produces a valid, empty archive at archiveName.
                    if (!string.IsNullOrEmpty(fileFullPath))
                    {
                        if (File.Exists(fileFullPath))
                        {
                            string filename = Path.GetFileName(fileFullPath);

                            byte[] readBytes = File.ReadAllBytes(fileFullPath);

                            using (Stream stream = archive.CreateEntry(filename).Open())
                                using (Stream readMemoryStream = new MemoryStream(readBytes))
                                    readMemoryStream.CopyTo(stream);
                        }
                    }
                }

                using (var fileStream = new FileStream(archiveName, FileMode.Create))
                {
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// Create a compressed archive from a single file stream
        /// </summary>
        /// <param name="fileStream">File stream</param>
        /// <returns>Stream of compressed file</returns>
        public static System.IO.Stream CompressStream(Stream fileStream, string fileName)
        {
            // The caller owns the returned stream; it is left positioned at its end, so it must be
            // rewound before reading.
            System.IO.Stream compressedStream = new MemoryStream();

            using (var archive = new ZipArchive(compressedStream, ZipArchiveMode.Create, true))
            using (var ms = new MemoryStream())
            {
                // Copies from the input's current position; the input stream is not rewound or
                // disposed here.
                fileStream.CopyTo(ms);
                byte[] readBytes = ms.ToArray();

                using (Stream stream = archive.CreateEntry(fileName).Open())
                using (Stream readMemoryStream = new MemoryStream(readBytes))
                    readMemoryStream.CopyTo(stream);
            }

            return compressedStream;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Fenvanex.Framework.Net.Core.Helpers;

namespace Fenvanex.Framework.Net.Core.Tools
{
    /// <summary>
    /// File and folder helpers; most swallow exceptions and report failure as null, false or -1
    /// instead of throwing.
    /// </summary>
    public static class FileTools
    {
        public static String GetName(String path)
        {
            return IsDirectory(path) ?
                new DirectoryInfo(path).Name :
                GetFileName(path);
        }

        /// <summary>
        /// Returns the parent folder of a directory or the containing folder of a file, falling
        /// back to the full path itself at a root.
        /// </summary>
        public static String GetPath(String path)
        {
            try
            {
                if(IsDirectory(path))
                {
                    var di = new DirectoryInfo(path);
                    return di.Parent?.FullName ?? di.FullName;
                }

                var fi = new FileInfo(path);
                return fi.Directory?.FullName ?? fi.FullName;
            }
            catch
            {
                return null;
            }
        }

        public static String GetFileNameWithoutExtension(String path)
        {
            if(!IsDirectory(path))
                return Path.GetFileNameWithoutExtension(path);

            try
            {
                return new DirectoryInfo(path).Name;
            }
            catch { }

            return path;
        }

        /// <summary>
        /// A directory path is returned whole, not trimmed to its last segment as GetName does.
        /// </summary>
        public static String GetFileName(String path)
        {
            return IsDirectory(path) ?
                path :
                Path.GetFileName(path);
        }

        public static String GetFileExtension(String path)
        {
            return IsDirectory(path) ?
                null :
                Path.GetExtension(path);
        }


        public static Boolean IsDirectory(String path) =>
            HasAttributes(path, FileAttributes.Directory);

        public static Boolean IsHidden(String path) =>
            HasAttributes(path, FileAttributes.Hidden);

        /// <summary>
        /// True only when every requested flag is set; an empty flag list gives true, and a missing
        /// or unreadable path gives false.
        /// </summary>
        private static Boolean HasAttributes(String path, params FileAttributes[] attributes)
        {
            try
            {
                var fileattributes = File.GetAttributes(path);
                return attributes.Aggregate<FileAttributes, Boolean>(
                    true,
                    (current, attribute) =>
                        current & fileattributes.HasFlag(attribute));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Set the file to read only attribute
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True if read only is now set, false otherwise</returns>
        public static Boolean SetReadOnly(String path)
        {
            try
            {
                // Adds ReadOnly to the existing attributes so hidden or archive flags stay as they
                // were.
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.ReadOnly);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unset the file read only attribute (the file attributes are reset to normal)
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True if read only is now unset, false otherwise</returns>
        public static Boolean UnsetReadOnly(String path)
        {
            try
            {
                // Replaces every attribute with Normal, so hidden and system flags are cleared as
                // well as ReadOnly.
                File.SetAttributes(path, FileAttributes.Normal);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Formats a byte count with French unit names, for example 1536 gives "1.5 Ko".
        /// </summary>
        public static String BytesStringFormat(this Int64 bytes)
        {
            String[] suffix = { "Go", "Mo", "Ko", "Octets"};

            var l = (Decimal)Math.Pow(1024, suffix.Length - 1);

            foreach (var s in suffix)
            {
                // The comparison is strict, so exactly 1024 bytes prints as "1024 Octets", and 0
                // or a negative count falls through to "0 octet".
                if(bytes > l)
                    return $"{Decimal.Divide(bytes, l):##.##} {s}";

                // Steps the divisor down one unit, from 1024^3 through 1024^2 and 1024 to 1.
                l /= 1024;
            }
            return "0 octet";
        }

        // Function from http://stackoverflow.com/questions/309149/generate-valid-filenames-from-strings-in-c-sharp
        public static String RemoveInvalidFileNameChars(String fileName)
        {
            // Strips every character the platform forbids in a file name; separators are forbidden
            // too, so a path collapses into one name.
            var invalidFileNameChars = new String(Path.GetInvalidFileNameChars());
            for (var i = 0; i < invalidFileNameChars.Length; i++)
            {
                var c = invalidFileNameChars[i];
                fileName = fileName.Replace(c.ToString(), String.Empty);
            }
            return fileName;
        }

        // Added to clean a file name, but file addressment must be kept
        internal static String SanitizePotentialFileName(String filepathIn)
        {
            // Only the part after the last backslash is cleaned, so the folder part of the path is
            // kept.
            if (!String.IsNullOrEmpty(filepathIn))
            {
                // search for the last backslash in the path - we'll assume it's what separates the filename from the rest
                var last_backslash_index = filepathIn.LastIndexOf('\\');

                // no backslash, or a trailing backslash: nothing to clean
                if (last_backslash_index < 0 || last_backslash_index >= filepathIn.Length - 1)
                {
                    return filepathIn;
                }


                // get the filename

                var currentfilename = filepathIn.Substring(last_backslash_index + 1, filepathIn.Length - (last_backslash_index + 1));

                // clean the filename
                var cleanfilename = RemoveInvalidFileNameChars(currentfilename);

                // if there's a change in the filename, mash it up and replace the original with it
                if (currentfilename != cleanfilename)
                    return filepathIn.Replace(currentfilename, cleanfilename);
            }

            return filepathIn;
        }

        /// <summary>
        /// Create a new file in a directory with a unique name (regarding the whole directory content,
        /// any sub-directory included).
        /// You may specify the name and/or the extension to have something more personalized.
        /// If you don't specify any name a UUID will be automatically generated and used as name.
        /// </summary>
        /// <param name="directoryPath">directory path when you want to create the file</param>
        /// <param name="baseName">The name you want to give (may be truncated into unique name even with this name)</param>
        /// <param name="extension">The file extension to give (may or may not contain the dot '.', if different from null or whitespaces)</param>
        /// <param name="uniqueFileName">The created file full name</param>
        /// <returns>The complete and absolute path of the file</returns>
        public static String NewFileInDirectory(String directoryPath, String baseName, String extension, out String uniqueFileName)
        {
            return NewFileInDirectory(directoryPath, null, baseName, extension, out uniqueFileName);
        }

        public static String NewFileInDirectory(String directoryPath, String baseName, out String uniqueFileName) =>
            NewFileInDirectory(directoryPath, baseName, null, out uniqueFileName);

        public static String NewFileInDirectory(String directoryPath, Guid uniqueIdentifier, out String uniqueFileName) =>
            NewFileInDirectory(directoryPath, uniqueIdentifier, null, null, out uniqueFileName);

        public static String NewFileInDirectory(String directoryPath, out String uniqueFileName) =>
            NewFileInDirectory(directoryPath, null, null, out uniqueFileName);

        /// <summary>
        /// Picks a name not yet used by a file or folder directly in directoryPath; nothing is
        /// created on disk, so another caller may take the name first.
        /// </summary>
        public static String NewFileInDirectory(String directoryPath, Guid? uniqueIdentifier,
            String baseName, String extension, out String uniqueFileName)
        {
            // A non-empty Guid wins over baseName; with neither, a new Guid is used as the name.
            var baseFileName = uniqueIdentifier == null || uniqueIdentifier == Guid.Empty ?
                String.IsNullOrWhiteSpace(baseName) ? Guid.NewGuid().ToString() : FileTools.RemoveInvalidFileNameChars(baseName) :
                uniqueIdentifier.ToString();

            // Adds a leading dot when missing: "pdf" and ".pdf" both give ".pdf".
            var e = String.IsNullOrWhiteSpace(extension) ? String.Empty : extension.StartsWith(".") ? extension : $".{extension}";

            uniqueFileName = $"{baseFileName}{e}";

            var path = Path.Combine(directoryPath, uniqueFileName);
            var i = 1;
            while (File.Exists(path) || Directory.Exists(path))
            {
                // A named file gets a numbered suffix such as "report(1).pdf"; a Guid-based name
                // is regenerated instead.
                uniqueFileName = uniqueIdentifier == null && !String.IsNullOrWhiteSpace(baseName) ? $"{baseFileName}({i++}){e}" : $"{Guid.NewGuid()}{e}";

                // new absolute path
                path = Path.Combine(directoryPath, uniqueFileName);

                // Past 250 characters the numbered name is dropped for a Guid-based one to keep
                // the path shorter.
                if (path.Length > 250)
                {
                    uniqueFileName = $"{Guid.NewGuid()}{e}";
                    path = Path.Combine(directoryPath, uniqueFileName);
                }
            }

            return path;
        }

        /// <summary>
        /// Create a new directory in specified path, with retry to use another path if it already exist
        /// </summary>
        /// <param name="baseDirectorypath">Path in which you want to create a new directory</param>
        /// <param name="nbRetry">Number to time it has to retry to create a new directory</param>
        /// <returns>The path of the created directory, or null if it could not be created</returns>
        public static String CreateDirectory(String baseDirectorypath, Int32 nbRetry = 50)
        {
            // Appends "(1)", "(2)"... to the base path until a free name is found.
            var i = 1;
            var newDirectorypath = baseDirectorypath;
            while (Directory.Exists(newDirectorypath))
            {
                newDirectorypath = $"{baseDirectorypath}({i})"; // creates new path if exist and add a unique identifier
                i++;
            }

            i = 1;
            // Up to nbRetry - 1 creation attempts; the default of 50 allows 49.
            while (!Directory.Exists(newDirectorypath) && i < nbRetry)
            {
                try
                {
                    Directory.CreateDirectory(newDirectorypath);
                    return newDirectorypath;
                }
                catch (PathTooLongException e)
                {
                    System.Console.WriteLine(e.Message);
                    // Truncates to 148 characters and tries again; a path shorter than that makes
                    // Substring throw.
                    newDirectorypath = newDirectorypath.Substring(0, 148);
                    i++;
                }
                catch
                {
                    i++;
                }
            }

            return null;
        }


        /// <summary>
        /// Write the Byte Array into a file in disk.
        /// </summary>
        /// <param name="data">Byte Array to write in File </param>
        public static String ByteArrayToFile(Byte[] data, String baseName, String directory)
        {
            // Always writes with a ".pdf" extension under a unique name in the given directory.
            return ByteArrayToFile(NewFileInDirectory(directory, baseName, ".pdf", out _), data);
        }

        /// <summary>
        /// Write the Byte Array into a file in disk.
        /// </summary>
        /// <param name="fileName">File name in which to Write the Byte Array </param>
        /// <param name="data">Byte Array to write in File </param>
        public static String ByteArrayToFile(String fileName, Byte[] data)
        {
            try
            {
                // FileMode.Create truncates an existing file at this path.
                var _FileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                _FileStream.Write(data, 0, data.Length);
                _FileStream.Close();
                return fileName;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// A directory is emptied but kept; a file is deleted with up to nbRetry attempts.
        /// </summary>
        public static Boolean DeletePath(String path, Int32 nbRetry = 20)
        {
            return IsDirectory(path) ?
                DeleteFolderAndAllContent(path, false, null, nbRetry) :
                DeleteFile(path, nbRetry);
        }

        public static Boolean DeletePath(String path, Boolean deleteRootFolderIfFolder, TimeSpan? min = null, Int32 nbRetry = 50)
        {
            return IsDirectory(path) ?
                DeleteFolderAndAllContent(path, deleteRootFolderIfFolder, min, nbRetry) :
                DeleteFile(path, nbRetry);
        }

        /// <summary>
        /// Delete a given file
        /// </summary>
        /// <param name="spath">absolute path of the file to delete</param>
        /// <param name="nbRetry">Number of time delete operation should check if it has work or not</param>
        private static Boolean DeleteFile(String spath, Int32 nbRetry)
        {
            var i = 0;

            // Returns false when the file is already missing, and true only when this call removed
            // it.
            while (File.Exists(spath) && i < nbRetry)
            {
                try
                {
                    File.Delete(spath);
                    return true;
                }
                catch
                {
                    i++;
                }
            }

            return false;
        }

        /// <summary>
        /// Delete a directory content (sub-dirctories and files may be locked so its is possible this operation does not work as good as expected)
        /// </summary>
        /// <param name="baseDirectorypath">Directory to delete content</param>
        /// <param name="deleteRootFolder">Delete also the directory after deleting the content</param>
        /// <param name="min">To delete only files and sub-directorires (recursively) where are the TIME OF LAST ACCESS is before DateTime.Now + this timespan value</param>
        /// <param name="nbRetry">Number of time delete operation should check if it has work or not</param>
        private static Boolean DeleteFolderAndAllContent(String baseDirectorypath, Boolean deleteRootFolder, TimeSpan? min, Int32 nbRetry)
        {
            // Returns true only when deleteRootFolder is set and the root folder is gone
            // afterwards; clearing contents alone returns false.
            if (!Directory.Exists(baseDirectorypath))
                return false;

            var i = 0;

            DirectoryInfo dir;

            try
            {
                dir = new DirectoryInfo(baseDirectorypath);
            }
            catch
            {
                dir = null;
            }

            if (dir == null)
                return false;

            FileInfo[] files;

            // Get and delete all files
            try
            {
                files = dir.GetFiles();
            }
            catch
            {
                files = null;
            }

            if (files != null)
                foreach (var file in files)
                {
                    var deleted = false;

                    // With min set, only files whose last write is older than now minus min are
                    // removed.
                    if (min != null && !(file.LastWriteTime.Add(min.Value) < DateTime.Now))
                        continue;

                    // The retry counter is shared across the loop and reset after each entry, so
                    // each file or folder gets up to nbRetry + 1 attempts.
                    while (deleted == false && i <= nbRetry)
                    {
                        try
                        {
                            if (file.IsReadOnly)
                                file.IsReadOnly = false;

                            file.Delete();
                            deleted = true;
                        }
                        catch
                        {
                            deleted = false;
                            i++;
                        }
                    }
                    i = 0;
                }

            DirectoryInfo[] dirs;
            // Recursively go through directories and delete content
            try
            {
                dirs = dir.GetDirectories();
            }
            catch
            {
                dirs = null;
            }

            if (dirs != null)
                foreach (var subDir in dirs)
                {
                    // Subfolders are emptied first so the non-recursive Delete below can succeed.
                    DeleteFolderAndAllContent(subDir.FullName, false, min, nbRetry);

                    var deleted = false;

                    // Folders use the last access time, not the last write time that files use.
                    if (min != null && !(subDir.LastAccessTime.Add(min.Value) < DateTime.Now))
                        continue;

                    while (deleted == false && i <= nbRetry)
                    {
                        try
                        {
                            subDir.Delete();
                            deleted = true;
                        }
                        catch
                        {
                            deleted = false;
                            i++;
                        }
                    }
                    i = 0;
                }

            // Finally delete root dir if asked
            if (!deleteRootFolder)
                return false;

            i = 0;

            while (Directory.Exists(baseDirectorypath) && i <= nbRetry)
            {
                try
                {
                    // Without min, a recursive delete so anything left over does not block removing
                    // the root; with min, the young files kept above keep the root too.
                    Directory.Delete(baseDirectorypath, min == null);
                }
                catch
                {
                    i++;
                }
            }

            return !Directory.Exists(baseDirectorypath);
        }


        public static String MoveFileTo(String source, String destination, String title, String extension, Int32 nbRetry = 100)
        {
            // Returns the new path, or null when the source is missing, the destination folder is
            // missing, or every attempt fails.
            return File.Exists(source) && Directory.Exists(destination) ? MoveFile(source, Path.Combine(destination, (title + extension)), nbRetry) : null;
        }

        public static String MoveFileTo(String source, String destination)
        {
            if(!File.Exists(source) || !Directory.Exists(destination))
                return null;

            var title = Path.GetFileNameWithoutExtension(source);
            var extension = Path.GetExtension(source);
            return MoveFileTo(source, destination, title, extension);
        }


        private static String MoveFile(String source, String destination, Int32 nbRetry)
        {
            var i = 0;

            while (File.Exists(source) && i < nbRetry)
            {
                try
                {
                    // File.Move fails if the target exists, so an existing file at the destination
                    // makes every retry fail.
                    File.Move(source, destination);
                    return destination;
                }
                catch
                {
                    // Short pause so a transient lock can clear before the next attempt.
                    Thread.Sleep(30);
                    i++;
                }
            }

            return null;
        }


        public static Boolean MoveDirectoryTo(String source, String destination, Int32 nbRetry = 50)
        {
            var i = 0;

            // Stops as soon as the destination exists, so an existing target returns false without
            // any move.
            while (!Directory.Exists(destination) && i < nbRetry)
            {
                try
                {
                    Directory.Move(source, destination);
                    return true;
                }
                catch
                {
                    i++;
                }
            }

            return false;
        }


        public static Int64? GetSize(String path)
        {
            if (IsDirectory(path))
            {
                try
                {
                    // Sums every file in every subfolder; any unreadable entry makes the whole
                    // result null.
                    return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length);
                }
                catch
                {
                    return null;
                }
            }

            try
            {
                var f = new FileInfo(path);
                return f.Length;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Returns -1 when the path has no root, matches no drive, or the lookup throws.
        /// </summary>
        public static Int64 GetTotalFreeSpace(String path)
        {
            var availableSpace = -1L;

            try
            {
                // Drive names carry a trailing separator such as "C:\", which GetPathRoot also
                // returns for a rooted path.
                var driverLetter = Path.GetPathRoot(path)?.ToUpper();
                if (!String.IsNullOrWhiteSpace(driverLetter))
                    availableSpace = DriveInfo.GetDrives().FirstOrDefault(o => o.Name.Equals(driverLetter))?.TotalFreeSpace ?? -1;
            }
            catch
            {
                availableSpace = -1;
            }

            return availableSpace;
        }


        public static Int64 GetTotalSize(String path)
        {
            var totalSize = -1L;

            try
            {
                var driverLetter = Path.GetPathRoot(path)?.ToUpper();
                if (!String.IsNullOrWhiteSpace(driverLetter))
                    totalSize = DriveInfo.GetDrives().FirstOrDefault(o => o.Name.Equals(driverLetter))?.TotalSize ?? -1;
            }
            catch
            {
                totalSize = -1;
            }

            return totalSize;
        }

        public static Boolean IsFileLocked(String file)
        {
            var locked = false;
            FileStream stream = null;

            // A directory is never reported as locked.
            if (Directory.Exists(file))
                return false;

            try
            {
                var finfo = new FileInfo(file);
                // Opening with FileShare.None fails when any other handle is open; a missing file
                // also fails and counts as locked.
                stream = finfo.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                locked = true;
            }
            catch
            {
                locked = true;
            }
            finally
            {
                stream?.Close();
            }

            return locked;
        }

        public const Int32 STANDARD_NET_BUFFER_SIZE = 81920;

        /// <summary>
        /// Writes a chunk at the given offset; an offset of 0 first truncates or creates the file.
        /// </summary>
        public static Int32 AppendChunk(String fileFullPath, Byte[] buffer, Int64 offset)
        {
            // If offset=0, this is new file
            if (offset == 0)
                File.Create(fileFullPath).Close();

            using (var fs = new FileStream(fileFullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                // Offsets past the end are allowed and leave a zero-filled gap.
                fs.Seek(offset, SeekOrigin.Begin);
                fs.Write(buffer, 0, buffer.Length);
            }

            return buffer.Length;
        }

        public static Byte[] GetChunk(String fileFullPath, Int64 offset, Int32 bufferSize)
        {
            var bytesRead = 0;
            var buffer = new Byte[bufferSize];
            using (var stream = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Null only when the offset lies past the end; an offset equal to the length
                // returns an empty array.
                if (offset > stream.Length)
                    return null;

                stream.Seek(offset, SeekOrigin.Begin);
                bytesRead = stream.Read(buffer, 0, bufferSize);
            }
            // The last chunk is usually short, so it is trimmed to the bytes actually read.
            if (bytesRead != bufferSize)
            {
                var data = new Byte[bytesRead];
                Array.Copy(buffer, data, bytesRead);
                return data;
            }

            return buffer;
        }

        /// <summary>
        /// Scales the next chunk so that a transfer lasts about preferredTransferDuration
        /// milliseconds, clamped between 4096 and maxRequestLength bytes.
        /// </summary>
        public static Int32 GetChunkSize(DateTime startTime, Int32 actualChunkSize, Int32 maxRequestLength = 16*1024*1000, Int32 preferredTransferDuration = 800)
        {
            // Optimization
            var usedSeconds = DateTime.Now.Subtract(startTime).TotalMilliseconds;
            // For example, 81920 bytes in 400 ms with 800 ms preferred gives 163840.
            var ratio = (actualChunkSize/usedSeconds)*preferredTransferDuration;
            var bufferRatio = (Double) Math.Min(maxRequestLength, Math.Max((4 * 1024), ratio));

            return (Int32)bufferRatio;
        }

        public static void CopyDirectory(String sourceDirectory, String destinationDirectory, Boolean copySubDirectories)
        {
            var dir = new DirectoryInfo(sourceDirectory);
            if(!dir.Exists)
                return;

            var subDirs = dir.GetDirectories();
            if(!Directory.Exists(destinationDirectory))
                Directory.CreateDirectory(destinationDirectory);
            var files = dir.GetFiles();
            foreach(var file in files)
            {
                var filepath = Path.Combine(destinationDirectory, file.Name);
                // Overwrite is false, so a file already present at the destination throws.
                file.CopyTo(filepath, false);
            }
            if(copySubDirectories)
                foreach(var subDir in subDirs)
                {
                    var destinationSubDirectory = Path.Combine(destinationDirectory, subDir.Name);
                    CopyDirectory(subDir.FullName, destinationSubDirectory, copySubDirectories);
                }
        }

        /// <summary>
        /// Lists the deepest folders only: each branch below path is followed down to folders with
        /// no subfolders.
        /// </summary>
        public static String[] BuildDirectoriesList(String path)
        {
            var dirList = new List<String>();
            var dirs = Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly);
            foreach (var dirPath in dirs)
            {
                dirList.AddRange(GetChildrenDirectories(dirPath));
            }
            return dirList?.ToArray();
        }

        private static List<String> GetChildrenDirectories(String path)
        {
            var childrenDirs = Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly);

            if (childrenDirs.Count() == 0)
            {
                return new List<String> { path };
            }

            var dirList = new List<String>();
            foreach (var dirPath in childrenDirs)
            {
                dirList.AddRange(GetChildrenDirectories(dirPath));
            }
            return dirList;
        }

        /// <summary>
        /// Each "/"-separated segment is made valid on its own and the slashes are kept.
        /// </summary>
        public static String CleanDirectoryPath(String path)
        {
            var wellFormedPath = new StringBuilder();
            var folders = path.Split(new[] { "/" }, StringSplitOptions.None);
            foreach (var folder in folders)
            {
                wellFormedPath.Append(MakeValidFileName(folder));
                wellFormedPath.Append("/");
            }
            return wellFormedPath.ToString().TrimEnd('/').Trim();
        }

        private static String MakeValidFileName(String name)
        {
            var invalidChars = Regex.Escape(new String(Path.GetInvalidFileNameChars()));
            // Replaces a run of invalid characters with "_", and trailing dots too, for example
            // "a:b." gives "a_b_".
            var invalidReStr = String.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
            return Regex.Replace(name, invalidReStr, "_");
        }

        public static Byte[] SafeReadAllBytes(String path)
        {
            try
            {
                using (var src = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    var bytes = new Byte[src.Length];
                    // The file length is cast to Int32, so a file over 2 GB does not fit in one
                    // array.
                    var position = (Int32)src.Length;
                    var offset = 0;
                    while (position > 0)
                    {
                        var n = src.Read(bytes, offset, position);
                        // Stops if the file shrinks while reading, leaving the rest of the array
                        // zero-filled.
                        if (n == 0)
                            break;
                        offset += n;
                        position -= n;
                    }

                    position = bytes.Length;
                    return bytes;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}

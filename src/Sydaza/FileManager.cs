/*
 * Packs several files into one byte stream and unpacks it, and writes byte arrays to disk
 * asynchronously. In a package each entry is the file's UTF-8 name, then nameToContentDelimiter,
 * then its raw bytes, with fileDelimiter between entries. Unpacking splits on those markers and
 * writes each entry under a root folder it may not leave. Asynchronous saves use
 * FileStream.BeginWrite with at most MaxConcurrentSavingFile writes open, and a coroutine retries
 * extra requests from a queue. I/O threads pass finished writes through a locked list to a second
 * coroutine, which frees the slot in CurrentSavingFile and invokes the caller's callback on the
 * main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Sydaza
{
    public class FileManager
    {
        #region Variables
        private static string HEADER_SIZE_PREFIX = "SIZE";
        private static string HEADER_END = "END";

        /// <summary>
        /// UTF-8 bytes written between two package entries; Separate searches for this exact byte
        /// sequence.
        /// </summary>
        public static byte[] fileDelimiter = System.Text.Encoding.UTF8.GetBytes("FILE_DELIMITER");
        /// <summary>
        /// UTF-8 bytes written between an entry's name and its content; UnPackageFiles takes the
        /// piece before it as the name and the piece right after it as the content.
        /// </summary>
        public static byte[] nameToContentDelimiter = System.Text.Encoding.UTF8.GetBytes("N_TO_C_DELIMITER");

        /// <summary>
        /// Cap on writes in flight; SaveFile and DoExecuteQueueInfoWriteFiles compare
        /// CurrentSavingFile against it before starting another write.
        /// </summary>
        private static int MaxConcurrentSavingFile = 5;
        /// <summary>
        /// Raised once for every write attempt that takes a slot, including attempts whose file
        /// could not be opened, and lowered in DoAsyncWriteFileCallback when that attempt's
        /// callback is delivered.
        /// </summary>
        private static int CurrentSavingFile = 0;
        /// <summary>
        /// FIFO of requests that arrived while every slot was busy, drained one attempt per frame
        /// by DoExecuteQueueInfoWriteFiles.
        /// </summary>
        private static Queue<AsyncWriteFileInfo> queueInfoWriteFiles = new Queue<AsyncWriteFileInfo>();
        /// <summary>
        /// Filled from I/O completion threads and from SaveFile's catch block, emptied by the
        /// delivery coroutine; every access locks on this list.
        /// </summary>
        private static List<AsyncWriteFileInfo> listFinishedInfoWriteFiles = new List<AsyncWriteFileInfo>();
        /// <summary>
        /// Set while the queue coroutine runs, so overflowing requests start at most one; cleared
        /// when the queue empties, so a later overflow starts it again.
        /// </summary>
        private static bool isExecutingQueueInfoWriteFiles;
        /// <summary>
        /// Set on the first slot use and never cleared, because the delivery coroutine it guards
        /// loops forever.
        /// </summary>
        private static bool isCallbackStarted;

        /// <summary>
        /// Carries one save request through the pipeline; it is passed as the BeginWrite state, so
        /// EndWriteFileCallback gets the same instance back.
        /// </summary>
        private class AsyncWriteFileInfo
        {
            public string filePath;
            public FileStream fStream;
            public byte[] data;
            /// <summary>
            /// Stays false unless EndWrite returns without throwing.
            /// </summary>
            public bool isSuccess;
            public Action<string, bool> cb;


            public AsyncWriteFileInfo(string path, byte[] bytes, Action<string, bool> callback)
            {
                filePath = path;
                data = bytes;
                cb = callback;
                isSuccess = false;
            }

            public void CreateFile()
            {
                // FileMode.Create truncates an existing file. The buffer is sized to the whole
                // payload (at least one byte), and the stream is opened for asynchronous I/O.
                fStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, Math.Max(data.Length, 1), true);
            }

            /// <summary>
            /// Called only from DoAsyncWriteFileCallback, so the caller's callback runs inside a
            /// coroutine on the main thread.
            /// </summary>
            public void DoCallBack()
            {
                cb(filePath, isSuccess);
            }
        }
        #endregion

        /// <summary>
        /// Each source is read from rootRelativePath + file by plain concatenation, so the root
        /// needs its own trailing separator, while the name is stored as given. Example: root
        /// "Data/" and files ["a.txt","sub/b.bin"] give "a.txt", marker, bytes of Data/a.txt, file
        /// marker, "sub/b.bin", marker, bytes. An existing package is overwritten; an empty array
        /// gives an empty file.
        /// </summary>
        public static void GeneratePackagedFileContent(string packageFilePath, string rootRelativePath, string[] filesToPackage)
        {
            using (FileStream packagedFileWriterStream = new FileStream(packageFilePath, FileMode.Create))
            {
                int fileIndex = 0;
                foreach (string file in filesToPackage)
                {
                    // A missing source throws here; the exception leaves the method and the
                    // package keeps only the entries written before it.
                    using (FileStream fsRead = new FileStream(rootRelativePath + file, FileMode.Open, FileAccess.Read))
                    {
                        byte[] fileNameByte = System.Text.Encoding.UTF8.GetBytes(file);
                        //writing name first
                        packagedFileWriterStream.Write(fileNameByte, 0, fileNameByte.Length);
                        //then the delimiter
                        packagedFileWriterStream.Write(nameToContentDelimiter, 0, nameToContentDelimiter.Length);

                        //then file content as bytes
                        ChunkCopyStream(fsRead, packagedFileWriterStream);


                        //Writing the delimiter of another file if this isn't the last file
                        if (fileIndex < filesToPackage.Length - 1)
                        {
                            // No marker follows the last entry, so Separate later yields one piece
                            // per packaged file.
                            packagedFileWriterStream.Write(fileDelimiter, 0, fileDelimiter.Length);
                        }
                        packagedFileWriterStream.Flush();
                        ++fileIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as the path overload, with contents taken from memory; entries follow the
        /// dictionary's enumeration order, and fileIndex is counted against Count to find the last
        /// one.
        /// </summary>
        public static void GeneratePackagedFileContent(string packageFilePath, Dictionary<string, byte[]> filesContents)
        {

            using (FileStream packagedFileWriterStream = new FileStream(packageFilePath, FileMode.Create))
            {
                int fileIndex = 0;
                foreach (KeyValuePair<string, byte[]> kvp in filesContents)
                {
                    byte[] fileNameByte = System.Text.Encoding.UTF8.GetBytes(kvp.Key);
                    //writing name first
                    packagedFileWriterStream.Write(fileNameByte, 0, fileNameByte.Length);
                    //then the delimiter
                    packagedFileWriterStream.Write(nameToContentDelimiter, 0, nameToContentDelimiter.Length);

                    //then file content as bytes
                    packagedFileWriterStream.Write(kvp.Value, 0, kvp.Value.Length);

                    //Writing the delimiter of another file if this isn't the last file
                    if (fileIndex < filesContents.Count - 1)
                    {
                        packagedFileWriterStream.Write(fileDelimiter, 0, fileDelimiter.Length);
                    }
                    packagedFileWriterStream.Flush();
                    ++fileIndex;

                }
            }
        }

        /// <summary>
        /// Reads the whole package into memory, splits it into entries and then each entry into
        /// name and content. It returns name-to-content pairs and also writes each entry to disk. A
        /// name that appears twice makes Dictionary.Add throw; by then the earlier entries are
        /// already written.
        /// </summary>
        public static Dictionary<string, byte[]> UnPackageFiles(string packageFilePath, string rootPathToUnpack)
        {
            byte[] packedData = File.ReadAllBytes(packageFilePath);
            Dictionary<string, byte[]> rtn = new Dictionary<string, byte[]>();

            //first separate files by "FILE_DELIMITER"
            byte[][] separatedFiles = Separate(packedData, fileDelimiter);

            //second separate name from content by "N_TO_C_DELIMITER"
            foreach (byte[] aFileContent in separatedFiles)
            {
                byte[][] fileNameContentSeparated = Separate(aFileContent, nameToContentDelimiter);
                string fileName = System.Text.Encoding.UTF8.GetString(fileNameContentSeparated[0]);
                // Throws IOException before this entry is added or written if its name resolves
                // outside the unpack folder.
                string unpackPath = GetUnpackPath(rootPathToUnpack, fileName);
                rtn.Add(fileName, fileNameContentSeparated[1]/*file content*/);

                //Check if we are creating a subfolder or not
                var testSubTree = System.IO.Path.GetDirectoryName(unpackPath);
                // Creates any missing intermediate folders for names that contain subfolders.
                if (!Directory.Exists(testSubTree)) //Create it
                {
                    Directory.CreateDirectory(testSubTree);
                }

                // FileMode.Create overwrites a file already at that path.
                using (FileStream fsUnpacked = new FileStream(unpackPath, FileMode.Create))
                {
                    fsUnpacked.Write(fileNameContentSeparated[1], 0, fileNameContentSeparated[1].Length);
                    fsUnpacked.Close();
                }
            }
            return rtn;
        }

        /// <summary>
        /// Concatenates rootPathToUnpack and fileName, resolves the result, and requires it to
        /// start with a base folder. The base folder is the root itself when the root is empty
        /// (current directory) or ends in a slash, and otherwise the root's parent. Example: root
        /// "out/pkg_" and name "a.txt" give ".../out/pkg_a.txt", which is under base ".../out/" and
        /// passes. Root "out/" and name "../x" resolve outside ".../out/" and throw.
        /// </summary>
        private static string GetUnpackPath(string rootPathToUnpack, string fileName)
        {
            bool rootIsFolder = string.IsNullOrEmpty(rootPathToUnpack) || rootPathToUnpack.EndsWith("/") || rootPathToUnpack.EndsWith("\\")
                || rootPathToUnpack.EndsWith(Path.DirectorySeparatorChar.ToString());
            string basePath = string.IsNullOrEmpty(rootPathToUnpack) ? Directory.GetCurrentDirectory() : Path.GetFullPath(rootPathToUnpack);
            if (!rootIsFolder)
            {
                // GetDirectoryName returns null for a bare root path, so the root itself becomes
                // the base.
                basePath = Path.GetDirectoryName(basePath) ?? Path.GetPathRoot(basePath);
            }
            // The trailing separator keeps a prefix such as "/data/out" from also matching a
            // sibling like "/data/outside/x".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string targetPath = Path.GetFullPath((rootPathToUnpack ?? string.Empty) + fileName);
            // Ordinal comparison, so the check is case-sensitive.
            if (!targetPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new IOException("Packaged file name leads outside of the unpack folder: " + fileName);
            }
            return targetPath;
        }

        /// <summary>
        /// Scans byte by byte; on a match it emits the bytes since the last cut and jumps past the
        /// separator, and it always appends the remainder. So n matches give n+1 pieces, an empty
        /// source gives one empty piece, and adjacent separators give empty pieces. Example: "AxxB"
        /// split on "xx" matches at i=1, emits "A", sets indexOffset=3, then emits "B".
        /// </summary>
        public static byte[][] Separate(byte[] source, byte[] separator)
        {
            List<byte[]> output = new List<byte[]>();
            byte[] buffer;
            int indexOffset = 0;

            for (int i = 0; i < source.Length; i++)
            {
                if (Equals(source, separator, i))
                {
                    //Get source size before separator 
                    buffer = new byte[i - indexOffset];

                    Array.Copy(source, indexOffset, buffer, 0, buffer.Length);
                    output.Add(buffer);
                    //then skip separator size to start new item
                    indexOffset = i + separator.Length;
                    //and because all bytes took try 
                    i += separator.Length - 1;

                }

            }
            //create last subarray file post separator
            buffer = new byte[source.Length - indexOffset];
            Array.Copy(source, indexOffset, buffer, 0, buffer.Length);
            output.Add(buffer);

            return output.ToArray();
        }

        /// <summary>
        /// Returns false as soon as a byte differs or the separator would run past the end of
        /// source, so a partial match at the tail never counts.
        /// </summary>
        public static bool Equals(byte[] source, byte[] separator, int index)
        {
            for (int i = 0; i < separator.Length; i++)
            {
                if ((index + i >= source.Length) || (source[index + i] != separator[i]))
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Copies from the input's current position in 32 KB chunks until Read returns 0; neither
        /// stream is rewound or flushed here.
        /// </summary>
        public static void ChunkCopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[32768];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// cb runs later on the main thread through a coroutine, with false if the file could not be
        /// created or the write threw an IOException. Writes over the cap are queued, so completion
        /// order may differ from call order.
        /// </summary>
        public static void SaveToFile(string filePath, byte[] data, Action<string, bool> cb)
        {
            AsyncWriteFileInfo asyncWriteInfo = new AsyncWriteFileInfo(filePath, data, cb);
            SaveFile(asyncWriteInfo);
        }

        /// <summary>
        /// Returns true when the request took a slot, even if opening the file failed, and false
        /// when it was queued.
        /// </summary>
        private static bool SaveFile(AsyncWriteFileInfo asyncWriteInfo)
        {
            if (CurrentSavingFile < MaxConcurrentSavingFile)
            {
                CurrentSavingFile++;
                try
                {
                    asyncWriteInfo.CreateFile();
                    // The info object is the async state, which lets EndWriteFileCallback close
                    // the right stream and report the right path.
                    asyncWriteInfo.fStream.BeginWrite(asyncWriteInfo.data, 0, asyncWriteInfo.data.Length, new AsyncCallback(EndWriteFileCallback), asyncWriteInfo);
                }
                catch (Exception)
                {
                    // Reported like a failed write, so the delivery coroutine frees the slot and calls back.
                    if (asyncWriteInfo.fStream != null) asyncWriteInfo.fStream.Close();
                    lock (listFinishedInfoWriteFiles)
                    {
                        listFinishedInfoWriteFiles.Add(asyncWriteInfo);
                    }
                }

                // Started on first use through CoroutineManager.instance, which must exist at that
                // moment.
                if (!isCallbackStarted)
                {
                    isCallbackStarted = true;
                    CoroutineManager.instance.StartCoroutine(DoAsyncWriteFileCallback());
                }
                return true;
            }
            else
            {
                // All slots are busy, so the request waits; the queue coroutine later calls
                // SaveFile again with it.
                queueInfoWriteFiles.Enqueue(asyncWriteInfo);
                if (!isExecutingQueueInfoWriteFiles)
                {
                    isExecutingQueueInfoWriteFiles = true;
                    CoroutineManager.instance.StartCoroutine(DoExecuteQueueInfoWriteFiles());
                }
                return false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the write completes. It records success, always closes
        /// the stream, and only hands the info to the locked list, so the caller's callback runs
        /// later on the main thread.
        /// </summary>
        private static void EndWriteFileCallback(IAsyncResult asyncResult)
        {
            AsyncWriteFileInfo info = (AsyncWriteFileInfo)asyncResult.AsyncState;
            try
            {
                info.fStream.EndWrite(asyncResult);
                info.isSuccess = true;
            }
            catch (IOException){ }
            info.fStream.Close();

            lock (listFinishedInfoWriteFiles)
            {
                listFinishedInfoWriteFiles.Add(info);
            }
        }

        /// <summary>
        /// Each frame it copies and clears the shared list under the lock, then frees slots and
        /// runs callbacks outside it, so I/O threads never wait on user callbacks.
        /// </summary>
        private static IEnumerator DoAsyncWriteFileCallback()
        {
            while (true)
            {
                List<AsyncWriteFileInfo> finishedList = null;

                lock (listFinishedInfoWriteFiles)
                {
                    finishedList = new List<AsyncWriteFileInfo>(listFinishedInfoWriteFiles);
                    listFinishedInfoWriteFiles.Clear();
                }

                foreach (AsyncWriteFileInfo info in finishedList)
                {
                    // The slot is freed before the callback, so a callback that calls SaveToFile
                    // can take that slot at once.
                    CurrentSavingFile--;
                    info.DoCallBack();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Makes one attempt per frame on the head of the queue and dequeues it only when SaveFile
        /// took a slot, which keeps the order FIFO.
        /// </summary>
        private static IEnumerator DoExecuteQueueInfoWriteFiles()
        {
            while (queueInfoWriteFiles.Count > 0)
            {
                AsyncWriteFileInfo info = queueInfoWriteFiles.Peek();
                // The cap is checked first so SaveFile is not called while full, which would
                // enqueue the head a second time.
                if (CurrentSavingFile < MaxConcurrentSavingFile && SaveFile(info))
                {
                    queueInfoWriteFiles.Dequeue();
                }
                yield return null;
            }
            isExecutingQueueInfoWriteFiles = false;
        }
    }
}

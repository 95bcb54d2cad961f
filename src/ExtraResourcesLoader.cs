/*
 * Downloads the asset bundles listed in a remote encrypted database into the persistent data
 * folder, keeps a local copy of that database, and loads Unity objects from the cached bundles.
 * Static Init must run first: it sizes the download limits by device memory, reads the embedded
 * client settings and fills g_localBundleEntries from the local database. DownloadResources or
 * WaitForAvailability then adds a controller to a new GameObject. Its per-frame state machine
 * fetches the remote database, picks entries whose local copy is missing or differs, downloads
 * them with WebClient and saves the database. The Load overloads look paths up in
 * g_localBundleEntries to open bundles and their dependencies, and can cache main assets in
 * g_loadedResources.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System;
using System.Net;
using System.ComponentModel;

public class ExtraResourcesLoader
{
    /// <summary>
    /// Values compared against g_mode. Direct mode reads project files, test mode reads bundles and
    /// the database from g_testCachePath, and release mode downloads into g_cachePath.
    /// </summary>
    private const int MODE_DIRECT = 0;
    private const int MODE_TEST = 1;
    private const int MODE_RELEASE = 2;

    /// <summary>
    /// Reported through ErrorCode, Error() and the finished callback. Init sets the database error,
    /// and each failed file sets the bundle error. Retry puts the code back to ERROR_NONE.
    /// </summary>
    public const int ERROR_NONE = 0;
    public const int ERROR_DOWNLOAD_DATABASE = 1;
    public const int ERROR_DOWNLOADING_BUNDLE = 2;
    public const int ERROR_VERIFY_BUNDLES = 3;

    /// <summary>
    /// First argument of the progress callback. WORKING comes with a fraction after each completed
    /// file, unless an error is already recorded. DONE or ERROR comes with 1.0 when the controller
    /// finishes.
    /// </summary>
    public const int STATUS_DONE = 0;
    public const int STATUS_WORKING = 1;
    public const int STATUS_ERROR = 2;

    /// <summary>
    /// Stored in the database as an int. When it is Other, the Entry constructor infers it from the
    /// file extension of the name.
    /// </summary>
    public enum ResourceEntryType
    {
        Other = 0,
        Texture,
        Animation,
        Font,
        CriWareMovie,
        CriWareSound,
    };

    /// <summary>
    /// Passed to every TableBlob that reads or writes a database or the client settings: the remote
    /// files.bin, its local copy and the ResourcesClient asset.
    /// </summary>
    public static string CRYPTO_KEY = "YOUR_CRYPTO_KEY";

    public static string[] TEXTURE_FORMAT_OVERRIDES_DIRECTORY_TAG = { string.Empty, "_pvr", "_etc", "_atc", "_dxt", "_astc" };

    /// <summary>
    /// Starting values only. Init overwrites all three according to SystemInfo.systemMemorySize.
    /// </summary>
    public static int MAX_DOWNLOAD_JOBS = 1;
    public static int DOWNLOADED_SIZE_TO_SAVE_ENTRIES = 1024 * 1024 * 2;
    public static int DOWNLOADED_SIZE_TO_FLUSH = 1024 * 1024 * 2;
    public static ETextureFormatOverride TEXTURE_FORMAT_OVERRIDE = ETextureFormatOverride.None;

    /// <summary>
    /// Runs one download pass. Update advances m_state one step per frame, and the Init and
    /// DownloadResource coroutines it starts update the same counters and lists.
    /// </summary>
    private class ResourcesDownloadController: MonoBehaviour
    {
        /// <summary>
        /// INIT waits for a version tag and then launches Init. IDLE does nothing while that
        /// coroutine runs. DOWNLOAD calls Download every frame. FINISH calls Finish once, because
        /// Finish clears m_isWorking and Update then returns early.
        /// </summary>
        public const int STATE_IDLE = 0;
        public const int STATE_INIT = 1;
        public const int STATE_DOWNLOAD = 2;
        public const int STATE_FINISH = 3;

        /// <summary>
        /// Bit mask of groups to fetch, where 0 accepts every entry. DownloadResources builds it as
        /// 1 &lt;&lt; (group - 1), so group 3 gives mask 4. An entry qualifies only when every bit
        /// of the mask is also set in entry.Group.
        /// </summary>
        public int RequireGroup;

        private bool            m_isReady;
        private int             m_errorCode;
        private bool            m_isWorking;

        /// <summary>
        /// Sum of FileSize over every entry Init examined, including entries already cached and
        /// those filtered out by group.
        /// </summary>
        private int             m_totalResourcesSize;
        /// <summary>
        /// Sum of FileSize over the entries queued for download; this is the denominator of the
        /// progress fraction.
        /// </summary>
        private int             m_requiredDownloadSize;
        /// <summary>
        /// Bytes of entries that completed, plus entries counted because their archive was already
        /// requested; it only grows during a pass.
        /// </summary>
        private int             m_downloadedSize;
        /// <summary>
        /// Largest value seen of completed bytes plus the current in-flight estimate. Download only
        /// raises it, so the displayed progress never moves backwards when an estimate drops.
        /// </summary>
        private int             m_progressiveDownloadedSize;

        /// <summary>
        /// Running DownloadResource coroutines, each weighted by its jobTook. Download starts no
        /// new file while this is at MAX_DOWNLOAD_JOBS.
        /// </summary>
        private int             m_downloadJobs;
        /// <summary>
        /// Index of the next entry in m_downloadingEntries to hand out. Every slot before it has
        /// been set to null.
        /// </summary>
        private int             m_downloadCount;

        /// <summary>
        /// Bytes completed since the local database was last saved. Once it reaches
        /// DOWNLOADED_SIZE_TO_SAVE_ENTRIES, Download stops scheduling until the jobs drain and the
        /// save happens.
        /// </summary>
        private int             m_downloadSizeToCacheEntries;
        private int             m_downloadSizeToSaveEntries;

        private float           m_startDownloadTime;

        /// <summary>
        /// In-flight byte estimate that each DownloadResource adds to on every frame. Download
        /// reads the sum and zeroes it, so the value only covers one frame's worth of reports.
        /// </summary>
        private int             m_temporaryDownloadedSize;

        private List<Entry>     m_downloadingEntries = new List<Entry>();
        /// <summary>
        /// While this list is non-empty, Download neither starts new files nor finishes.
        /// </summary>
        private List<Entry>     m_pendingEntries = new List<Entry>();
        /// <summary>
        /// Archive names already requested in this pass. Later entries stored in the same archive
        /// are counted without starting a second download.
        /// </summary>
        private List<string>	m_downloadingArchives = new List<string>();
        /// <summary>
        /// Names of files currently downloading; OnGUI lists them.
        /// </summary>
        private List<string>    m_downloadingEntryNames = new List<string>();
        /// <summary>
        /// Clients of running attempts, kept so Close and Retry can cancel and dispose them.
        /// </summary>
        private List<WebClient> m_webClients = new List<WebClient>();
        private int             m_state;

        /// <summary>
        /// When set, Init looks up only these paths in the remote table and skips null or empty
        /// ones. When null, Init examines the whole table.
        /// </summary>
        private string[]                     m_requiredAssetPaths;

        private Action<int>                 m_downloadStarted;
        private Action<int>                 m_downloadFinished;
        private Action<int, float>          m_downloadProgress;

        /// <summary>
        /// AddComponent runs Awake immediately. The caller's property assignments that follow
        /// therefore take effect before the first Update or the Init coroutine reads them.
        /// </summary>
        private void Awake()
        {
            Retry();
        }

        /// <summary>
        /// Setting IDLE makes Update do nothing, even though m_isWorking may still be true. The
        /// counters are left as they are, and Retry resets them.
        /// </summary>
        public void Close()
        {
            m_state = STATE_IDLE;
            StopAllCoroutines();
            StopWebClients();
        }

        /// <summary>
        /// Stops any running coroutines and clients first, so no leftover DownloadResource changes
        /// the counters reset below.
        /// </summary>
        public void Retry()
        {
            StopAllCoroutines();
            StopWebClients();

            m_requiredDownloadSize = 0;
            m_totalResourcesSize = 0;
            m_downloadedSize = 0;
            m_progressiveDownloadedSize = 0;
            m_downloadJobs = 0;
            m_downloadCount = 0;

            m_errorCode = ERROR_NONE;

            m_downloadingEntries.Clear();
            m_downloadingArchives.Clear();
            // Reset again in Init once the download list is built, so EstimatedRemainTime does not
            // include the database fetch.
            m_startDownloadTime = Time.realtimeSinceStartup;

            m_temporaryDownloadedSize = 0;
            m_downloadingEntryNames.Clear();

			// Direct mode has nothing to fetch, so the controller is ready at once and Update
			// never does any work.
			if (g_mode == MODE_DIRECT)
			{
				// Don't need to do anything, just use it right away!
				m_isReady = true;
				m_state = STATE_IDLE;
				m_isWorking = false;
			}
			else
			{
				m_isReady = false;
			    m_state = STATE_INIT;
			    m_isWorking = true;
			}
        }

        /// <summary>
        /// Each client is cancelled before it is disposed. Its completion handler ignores events
        /// from clients that are not the current attempt's client.
        /// </summary>
        private void StopWebClients()
        {
            foreach(WebClient client in m_webClients)
            {
                client.CancelAsync();
                client.Dispose();
            }
            m_webClients.Clear();
        }

        private void Update()
        {
            if(!m_isWorking)
                return;
            switch(m_state)
            {
            case STATE_INIT:
                // The remote database URL contains the version tag. The controller waits frame by
                // frame until SetVersionTag or the embedded client settings supply one.
                if (string.IsNullOrEmpty(g_resourceVersioningTag))
                    return;
                // Moving to IDLE before starting the coroutine keeps the next frames from
                // launching Init a second time. Init itself sets DOWNLOAD or FINISH.
                m_state = STATE_IDLE;
                StartCoroutine(Init());
                break;
            case STATE_DOWNLOAD:
                Download();
                break;
            case STATE_FINISH:
                Finish();
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// m_isReady becomes true only on a pass with no error. The database is saved in both
        /// cases, so files that did complete are remembered after a failure.
        /// </summary>
        private void Finish()
        {
            if(m_errorCode == ERROR_NONE)
                m_isReady = true;

            SaveLocalEntries();
            m_downloadingEntries.Clear();

            m_isWorking = false;

            // Even if no resources required for downloading, still has to do garbage collection
            System.GC.Collect();

            // The finished callback runs before the final progress report, and each runs only if
            // it was set.
            if(m_downloadFinished != null)
                m_downloadFinished(m_errorCode);
            if(m_downloadProgress != null)
                m_downloadProgress(m_errorCode == ERROR_NONE? STATUS_DONE: STATUS_ERROR, 1.0f);
        }

        /// <summary>
        /// Per-frame scheduler. It folds in-flight estimates into the progress value, decides
        /// whether the pass is over, saves the database at size thresholds, and hands entries to
        /// new DownloadResource coroutines.
        /// </summary>
        private void Download()
        {
            // Example: 3,000,000 completed bytes plus 500,000 estimated in flight gives 3,500,000.
            // This replaces m_progressiveDownloadedSize only when larger.
            int downloadedSize = m_downloadedSize + m_temporaryDownloadedSize;
            if(downloadedSize > m_progressiveDownloadedSize)
                m_progressiveDownloadedSize = downloadedSize;
            m_temporaryDownloadedSize = 0;
            // With every job slot busy, the finish checks below are skipped too. A pass can only
            // end on a frame where a slot is free.
            if(m_downloadJobs >= MAX_DOWNLOAD_JOBS)
                return;

            // After an error, no new files start because the loop below requires ERROR_NONE. The
            // pass finishes only after the running jobs have ended.
            if(m_errorCode != ERROR_NONE && m_downloadJobs <= 0 && m_pendingEntries.Count <= 0)
            {
                m_state = STATE_FINISH;
                return;
            }

            // Normal end of the pass: every entry has been handed out, no job is running and
            // nothing is pending.
            if(m_downloadCount >= m_downloadingEntries.Count
                && m_downloadJobs <= 0 && m_pendingEntries.Count <= 0)
            {
                m_state = STATE_FINISH;
                return;
            }

            // Example: with a 4 MB threshold, after 4.2 MB completes no new file starts.
            // SaveLocalEntries runs on the first frame with no running job, and then the counter
            // restarts at zero.
            if(m_downloadSizeToCacheEntries >= DOWNLOADED_SIZE_TO_SAVE_ENTRIES)
            {
                // need to cache immediately
                if(m_downloadJobs <= 0)
                {
                    // need to wait for all files completed downloading
                    SaveLocalEntries();
                    m_downloadSizeToCacheEntries = 0;
                }
                return;
            }

            // Caps the number of entries handed out in one frame at 100. Entries of an
            // already-requested archive take no job slot, so without this cap one frame could walk
            // the whole list.
            int queriedCount = 0;
            while(m_errorCode == ERROR_NONE && (m_downloadCount < m_downloadingEntries.Count
               && m_pendingEntries.Count <= 0
               && m_downloadJobs < MAX_DOWNLOAD_JOBS
               && queriedCount < 100)) // Prevent over-query of downloading files
            {
                Entry entry = m_downloadingEntries[m_downloadCount];
                bool startDownloading = true;
                int jobTook = 1;
                if(g_mode == MODE_RELEASE)
                {
                    if(!string.IsNullOrEmpty(entry.ZipArchive))
                    {
                        string archivePath = g_cachePath + "/" + entry.ZipArchive;
                        
                        // The archive is already requested by an earlier entry. This entry's size
                        // is counted and it is recorded locally without a job, because the archive
                        // download covers it.
                        if(m_downloadingArchives.Contains(entry.ZipArchive))
                        {
                            // File is downloading, but not yet cached
                            int fileSize = (int)entry.FileSize;
                            m_downloadedSize += fileSize;
                            m_downloadSizeToCacheEntries += fileSize;
                            UpdateLocalEntry(entry);
                            m_downloadingEntries[m_downloadCount] = null;
                            m_downloadCount++;
                            queriedCount++;
                            startDownloading = false;
                        }
                        else
                        {
                            // A new archive or a standalone GUID file costs one job slot.
                            jobTook = 1;
                            startDownloading = true;
                        }
                    }
                    else
                    {
                        startDownloading = true;
                    }
                }
                // Handing out nulls the slot so the list no longer holds the entry, then advances
                // the index.
                if(startDownloading && m_downloadCount < m_downloadingEntries.Count)
                {
                    m_downloadingEntries[m_downloadCount] = null;
                    m_downloadCount++;
                    queriedCount++;
                        
                    if(g_mode == MODE_RELEASE)
                    {
                        // Entries with an empty name are consumed here but never downloaded or
                        // counted in m_downloadedSize.
                        if(entry.Name.Length > 0)
                        {
                            // The archive name is recorded before the coroutine starts. Later
                            // entries in the same archive, even in this same loop, then take the
                            // shared-archive branch.
                            if(!string.IsNullOrEmpty(entry.ZipArchive))
                                m_downloadingArchives.Add(entry.ZipArchive);
                            // StartCoroutine runs DownloadResource up to its first yield, which
                            // already adds jobTook to m_downloadJobs. The loop condition therefore
                            // respects MAX_DOWNLOAD_JOBS within this call.
                            StartCoroutine(DownloadResource(entry, jobTook));
                        }
                    }
                    else
                    {
                        // Outside release mode nothing is fetched; the entry is recorded and
                        // counted as downloaded.
                        UpdateLocalEntry(entry);

                        // For debugging purposes, do not have to save memory afterward
                        int fileSize = (int)entry.FileSize;
                        m_downloadedSize += fileSize;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the last pending entry's DownloadedData to its cache file, either the archive or
        /// GUID.bin, replacing any existing file. It then drops the entry; one entry is handled per
        /// call.
        /// </summary>
        private void CachePendingEntries()
        {
            int count = m_pendingEntries.Count;
            if(count > 0)
            {
                int lastID = count - 1;

                Entry entry = m_pendingEntries[lastID];
                string path;
                if(string.IsNullOrEmpty(entry.ZipArchive))
                {
                    path  = g_cachePath + "/" + entry.GUID + ".bin";
                }
                else
                {
                    path  = g_cachePath + "/" + entry.ZipArchive;
                }

                if(File.Exists(path))
                    File.Delete(path);
                File.WriteAllBytes(path, entry.DownloadedData);
                m_pendingEntries[lastID].DownloadedData = null;
                entry = null;

                m_pendingEntries[lastID] = null; 
                m_pendingEntries.RemoveAt(lastID);

                GC.Collect();
            }
        }

        private IEnumerator Init()
        {
            // Test mode reads files.bin from g_testCachePath through a file URL. Otherwise the
            // database is requested from the resources URL with the revision from GameFlowManager
            // as a query value.
            string dbURL = g_mode == MODE_TEST? "file:///" + g_testCachePath + "/files.bin": GetResourcesURL() + "/files.bin?_rev=" + GameFlowManager.Instance.ResourceRevision;
            if (g_isDebug)
                UnityEngine.Debug.Log("[BundleManager] Get database from " + dbURL);

            WWW www = new WWW(dbURL);
            yield return www;
            if(www.error == null)
            {
                // Decrypts and parses the downloaded bytes with CRYPTO_KEY into a table of rows,
                // one per entry.
                TableBlob table = new TableBlob(www.bytes, CRYPTO_KEY);
                if(table != null)
                {
                    // Rebuilt on every pass, so TotalResourcesGroupSize reflects only the database
                    // fetched most recently.
                    g_requestingEntries.Clear();

                    if(g_mode == MODE_RELEASE)
                    {
                        if (m_requiredAssetPaths != null)
                        {
                            // Required assets were specified,
                            // check for their existences
                            foreach (string path in m_requiredAssetPaths)
                            {
                                if (!string.IsNullOrEmpty(path))
                                {
                                    // Looks the path up directly as a table key. Paths missing
                                    // from the database are skipped silently.
                                    TableBlob row = (TableBlob)table[path];
                                    if (row != null)
                                    {
                                        Entry entry = new Entry(row);
                                        g_requestingEntries.Add(entry);

                                        // Example: RequireGroup 4 and entry.Group 5 give 5 & 4 =
                                        // 4, so the entry qualifies. Group 2 gives 0 and is
                                        // skipped. RequireGroup 0 accepts every entry.
                                        if (RequireGroup <= 0 || (entry.Group & RequireGroup) == RequireGroup)
                                        {
                                            // If the local copy already matches,
                                            // IsResourceNeedDownload replaces the local entry and
                                            // marks it updated.
                                            if (IsResourceNeedDownload(entry))
                                            {
                                                m_downloadingEntries.Add(entry);
                                                m_requiredDownloadSize += (int)entry.FileSize;
                                            }
                                        }

                                        // The older local record is flagged as still required even
                                        // when the group filter rejected the entry.
                                        Entry oldEntry = null;
                                        g_localBundleEntries.TryGetValue(entry.Name, out oldEntry);
                                        if (oldEntry != null)
                                        {
                                            oldEntry.IsStillRequired = true;
                                        }

                                        m_totalResourcesSize += (int)entry.FileSize;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No required assets, perform full download
                            // inspect for each entry and check if they were already updated
                            foreach (KeyValuePair<uint, VariantValue> kvp in table)
                            {
                                TableBlob row = (TableBlob)kvp.Value;
                                if (row != null)
                                {
                                    Entry entry = new Entry(row);
                                    g_requestingEntries.Add(entry);

                                    if (RequireGroup <= 0 || (entry.Group & RequireGroup) == RequireGroup)
                                    {
                                        if (IsResourceNeedDownload(entry))
                                        {
                                            m_downloadingEntries.Add(entry);
                                            m_requiredDownloadSize += (int)entry.FileSize;
                                        }
                                    }

                                    Entry oldEntry = null;
                                    g_localBundleEntries.TryGetValue(entry.Name, out oldEntry);
                                    if (oldEntry != null)
                                    {
                                        oldEntry.IsStillRequired = true;
                                    }

                                    m_totalResourcesSize += (int)entry.FileSize;
                                }
                            }
                        }

                        // The clock restarts here, so the remaining-time estimate measures only
                        // the file downloads.
                        m_startDownloadTime = Time.realtimeSinceStartup;

                        // DOWNLOAD is entered even with an empty list. Download then sees nothing
                        // to do and finishes on the next frame.
                        m_state = STATE_DOWNLOAD;
                        if (m_downloadStarted != null)
                            m_downloadStarted(m_requiredDownloadSize);
                    }
                    else
                    {
                        // In test mode every database row is recorded as local without checking
                        // files.
                        foreach (KeyValuePair<uint, VariantValue> kvp in table)
                        {
                            TableBlob row = (TableBlob)kvp.Value;
                            if (row != null)
                            {
                                Entry entry = new Entry(row);
                                UpdateLocalEntry(entry);
                            }
                        }
                        m_state = STATE_FINISH;
                    }
                    
                    if(g_isDebug)
                        UnityEngine.Debug.Log("[BundleManager] Downloading " + m_downloadingEntries.Count + " entries of " + m_requiredDownloadSize + " bytes.");
                }
                else
                {
                    // A missing or unparsed database ends the pass with the database error.
                    m_errorCode = ERROR_DOWNLOAD_DATABASE;
                    m_state = STATE_FINISH;

                    if(g_isDebug)
                        UnityEngine.Debug.Log("[BundleManager] Database file was corrupted.");
                }
            }
            else
            {
                m_state = STATE_FINISH;
                m_errorCode = ERROR_DOWNLOAD_DATABASE;
                if(g_isDebug)
                    UnityEngine.Debug.Log("[BundleManager] Could not download database.");
            }

            www.Dispose();
            www = null;
        }

        private IEnumerator DownloadResource(Entry entry, int jobTook)
        {
            // Listed so OnGUI can show the files in flight; the name is removed after the attempts
            // end.
            m_downloadingEntryNames.Add(entry.Name);

            // The job is counted before the first yield so Download sees the slot as taken right
            // away. It is released after the retries and checks, whatever their result.
            m_downloadJobs += jobTook;
            if(g_isDebug)
                UnityEngine.Debug.Log("[BundleManager] Downloading..." + entry.Name);

            bool hasError = false;
            string errorReason = string.Empty;
            int myTempDownloadedSize = 0;

            // Determine which filename are we going to download
            string url = string.Empty;
            // Standalone entries are fetched as GUID.bin. Archive entries are fetched by archive
            // name, and one download then serves every entry inside that archive.
            if(string.IsNullOrEmpty(entry.ZipArchive))
            {
                url = GetResourcesURL() + "/" + entry.GUID + ".bin?_rev=" + GameFlowManager.Instance.ResourceRevision;
            }
            else
            {
                url = GetResourcesURL() + "/" + entry.ZipArchive+ "?_rev=" + GameFlowManager.Instance.ResourceRevision;
            }

            // Determine which filename are we going to save the downloaded bundle
            string savePath;
            // The save path mirrors the URL choice. LoadBundle and IsResourceNeedDownload look for
            // the same names later.
            if(string.IsNullOrEmpty(entry.ZipArchive))
            {
                savePath  = g_cachePath + "/" + entry.GUID + ".bin";
            }
            else
            {
                savePath  = g_cachePath + "/" + entry.ZipArchive;
            }

            // Gives at most two attempts. When the first fails, retries drops to 1 and hasError is
            // cleared. When the second fails, retries reaches 0, hasError stays true and the loop
            // ends.
            int retries = 2;
            bool done = false;
            // The timer starts at 360 seconds while waiting for the first progress event. Each
            // progress event sets it to 60 seconds, so a stalled transfer fails after a minute
            // without reports.
            float noProgressTimeOut = 360f;
            do
            {
                done = false;    // initialize exit status
                noProgressTimeOut = 360f;

                // Each attempt gets its own client, registered in m_webClients so Close and Retry
                // can cancel it.
                WebClient client = new WebClient();      // Create from HTTP protocol
                m_webClients.Add(client);
                try
                {
                    // Use the system's default proxy when one is configured
                    System.Net.WebProxy myProxy = (System.Net.WebProxy)(System.Net.WebRequest.DefaultWebProxy);
                    if (myProxy != null && myProxy.Address != null && !string.IsNullOrEmpty(myProxy.Address.AbsoluteUri))
                    {
                        client.Proxy = myProxy;
                    }

                    // Start the asynchronous download
                    if (File.Exists(savePath))
                        File.Delete(savePath);
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(
                    (System.Object obj, AsyncCompletedEventArgs e) =>
                    {
                        // The handler ignores events raised by any client other than this
                        // attempt's client.
                        if (obj != client)
                            return;     // an earlier, abandoned attempt
                        noProgressTimeOut = 360f;  // reset to maximum
                        // A cancelled transfer counts as a failure, including a cancel caused by a
                        // lost connection or a timeout.
                        if ((e.Error != null) || e.Cancelled)
                        {
                            errorReason = e.Error != null ? e.Error.Message : "Cancelled";
                            hasError = true;
                        }
                        done = true;    // signal complete
                    });

                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(
                    (System.Object obj, DownloadProgressChangedEventArgs e) =>
                    {
                        if (obj != client)
                            return;
                        // Estimates bytes from the percentage. For example, 40 percent of a
                        // 2,000,000-byte entry gives 800,000.
                        myTempDownloadedSize = e.ProgressPercentage * (int)entry.FileSize / 100;
                        noProgressTimeOut = 60f;  // reduce timeout now we are progressing
                    });

                    client.DownloadFileAsync(new System.Uri(url), savePath);          // Call the async method
                }
                catch (Exception e)
                {
                    if (g_isDebug)
                        UnityEngine.Debug.Log("[BundleManager] Could not start downloading entry " + entry.Name + " with exception " + e.Message);
                    LogEntryDetails(entry);
                    hasError = true;
                    done = true;
                }

                // If the client stops being busy without signalling completion, the wait gives up
                // after 10 seconds of idleness.
                float unbusyTimeOut = 10f;
                while (!done)
                {
                    // This job's current estimate is added on every frame. Download zeroes the
                    // total each frame, so it is not counted twice.
                    m_temporaryDownloadedSize += myTempDownloadedSize;
                    noProgressTimeOut -= Time.deltaTime;
                    // Losing the network cancels the client. The loop keeps waiting for the
                    // completion event or the idle timer rather than leaving at once.
                    if (!CheckConnectionAvailable())
                    {
                        if (g_isDebug)
                            UnityEngine.Debug.Log("[BundleManager] Internet was disconnected!");
                        hasError = true;
                        client.CancelAsync();
                    }

                    if (!client.IsBusy)
                    {
                        if (unbusyTimeOut <= 0)
                            break;
                        unbusyTimeOut -= Time.deltaTime;
                    }
                    else
                        unbusyTimeOut = 10f;

                    if (noProgressTimeOut <= 0)
                    {
                        if (g_isDebug)
                            UnityEngine.Debug.Log("[BundleManager] Downloading progress timed out for entry " + entry.Name);
                        LogEntryDetails(entry);
                        client.CancelAsync();
                        hasError = true;
                        break;
                    }
                    yield return null;
                }
                // Leaving the wait without a completion event, for example through a timeout or
                // the idle timer, counts as a failure.
                if (!done)
                    hasError = true;

                // The client is removed from m_webClients before disposal so Close does not touch
                // it again.
                if(client != null)
                {
                    m_webClients.Remove(client);
                    client.Dispose();
                    client = null;
                    GC.Collect();
                }
                if (!hasError)
                    break;
                if (g_isDebug)
                    UnityEngine.Debug.Log("[BundleManager] Error while downloading entry " + entry.Name + " with reason: " + errorReason);
                LogEntryDetails(entry);
                retries--;
                if (retries > 0)
                    hasError = false;   // re-initialize for downloading again
                myTempDownloadedSize = 0;
            } while (retries > 0);

            // A reported success is verified on disk. A standalone file must exist and be at least
            // FileSize bytes. An archive only has to exist and be non-empty.
            if(!hasError)
            {
                try
                {
                    if(string.IsNullOrEmpty(entry.ZipArchive))
                    {
                        string bundlePath  = g_cachePath + "/" + entry.GUID + ".bin";
                        if(!File.Exists(bundlePath))
                        {
                            if (g_isDebug)
                                UnityEngine.Debug.Log("[BundleManager] Entry " + entry.Name + " was downloaded but was not written to file. System storage might be full.");
                            LogEntryDetails(entry);
                            hasError = true;
                        }
                        else
                        {
                            FileInfo finfo = new FileInfo(bundlePath);
                            int realFileSize = (int)finfo.Length;
                            finfo = null;

                            // Example: FileSize 1,000 with 990 bytes on disk deletes the file and
                            // records an error. Exactly 1,000 or more passes.
                            if(realFileSize < entry.FileSize)
                            {
                                if (g_isDebug)
                                    UnityEngine.Debug.Log("[BundleManager] Entry " + entry.Name + " was corrupted. Please review the content below.");
                                LogEntryDetails(entry);

                                File.Delete(bundlePath);
                                hasError = true;
                            }
                        }
                    }
                    else
                    {
                        string archivePath  = g_cachePath + "/" + entry.ZipArchive;
                        if(!File.Exists(archivePath))
                        {
                            if (g_isDebug)
                                UnityEngine.Debug.Log("[BundleManager] Archive " + entry.ZipArchive + " was downloaded but was not written to file. System storage might be full.");
                            LogEntryDetails(entry);
                            hasError = true;
                        }
                        else
                        {
                            FileInfo finfo = new FileInfo(archivePath);
                            int realFileSize = (int)finfo.Length;
                            finfo = null;

                            if(realFileSize <= 0)
                            {
                                if (g_isDebug)
                                    UnityEngine.Debug.Log("[BundleManager] Archive " + entry.ZipArchive + " was corrupted. Please review the content below.");
                                LogEntryDetails(entry);

                                File.Delete(archivePath);
                                hasError = true;
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    if (g_isDebug)
                        UnityEngine.Debug.Log("[BundleManager] Exception " + e.Message);
                    LogEntryDetails(entry);
                    hasError = true;
                }
            }

            m_downloadJobs -= jobTook;
            m_downloadingEntryNames.Remove(entry.Name);

            // On success the entry replaces the local record and its size is added to all three
            // counters. The progress callback then gets the completed fraction.
            if(!hasError)
            {
                SetLocalEntryNoBackUp(entry);
                UpdateLocalEntry(entry);

                int fileSize = (int)entry.FileSize;
                m_downloadedSize += fileSize;
                m_downloadSizeToSaveEntries += fileSize;
                m_downloadSizeToCacheEntries += fileSize;

                // The guard skips the report when nothing is required, which avoids a division by
                // zero. Example: 3,000,000 of 12,000,000 reports 0.25.
                if(m_downloadProgress != null && m_requiredDownloadSize > 0.0f && m_downloadedSize > 0)
                {
                    float progress = (float)(m_downloadedSize) / (float)m_requiredDownloadSize;
                    m_downloadProgress(m_errorCode == ERROR_NONE? STATUS_WORKING: STATUS_ERROR, progress);
                }
            }
            else
            {
                // Once this is set, Download starts no more files and finishes after the running
                // jobs end.
                m_errorCode = ERROR_DOWNLOADING_BUNDLE;
            }
        }

        /// <summary>
        /// Logs the request URL, the save path and the first 32 bytes of the saved file decoded as
        /// text. The file is read even when debug logging is off, but nothing is printed then.
        /// </summary>
        private void LogEntryDetails(Entry entry)
        {
            string requestUri;
            string path;
            string weirdChars = null;
            if(string.IsNullOrEmpty(entry.ZipArchive))
            {
                requestUri = GetResourcesURL() + "/" + entry.GUID + ".bin?_rev=" + GameFlowManager.Instance.ResourceRevision;
                path = g_cachePath + "/" + entry.GUID + ".bin";
            }
            else
            {
                requestUri = GetResourcesURL() + "/" + entry.ZipArchive+ "?_rev=" + GameFlowManager.Instance.ResourceRevision;
                path = g_cachePath + "/" + entry.ZipArchive;
            }
            if(File.Exists(path))
            {
                using(FileStream fileStream = File.OpenRead(path))
                {
                    byte[] body = new byte[32];
                    fileStream.Read(body, 0, body.Length);
                    weirdChars = System.Text.Encoding.Default.GetString(body);
                }
            }
            if(g_isDebug)
            {
                UnityEngine.Debug.Log("Name: " + entry.Name);
                UnityEngine.Debug.Log("Download URI: " + requestUri);
                UnityEngine.Debug.Log("Save path: " + path);
                if(!string.IsNullOrEmpty(weirdChars))
                    UnityEngine.Debug.Log("Responded Content: " + weirdChars);
            }
        }

        /// <summary>
        /// The setters are write-only and are called right after AddComponent. Init invokes
        /// DownloadStarted with m_requiredDownloadSize once the list is built.
        /// </summary>
        public System.Action<int> DownloadStarted
        {
            set
            {
                m_downloadStarted = value;
            }
        }

        public System.Action<int> DownloadFinished
        {
            set
            {
                m_downloadFinished = value;
            }
        }

        public System.Action<int, float> DownloadProgress
        {
            set
            {
                m_downloadProgress = value;
            }
        }

        public string[] RequiredAssetPaths
        {
            set
            {
                m_requiredAssetPaths = value;
            }
        }

        public bool IsReady
        {
            get{return m_isReady;}
        }

        public int ErrorCode
        {
            get{return m_errorCode;}
        }

        public bool IsWorking
        {
            get{return m_isWorking;}
        }
        public int TotalResourcesSize
        {
            get{return m_totalResourcesSize;}
        }
        public int RequiredDownloadSize
        {
            get{return m_requiredDownloadSize;}
        }

        public int DownloadedSize
        {
            get{return m_downloadedSize;}
        }

        public int ProgressiveDownloadedSize
        {
            get{return m_progressiveDownloadedSize;}
        }

        /// <summary>
        /// Extrapolates from the average rate so far. Example: 20 seconds elapsed with 4 MB of 10
        /// MB gives (10 − 4) × 20 / 4 = 30 seconds. It returns 0 before any bytes arrive or once
        /// all required bytes are counted.
        /// </summary>
        public float EstimatedRemainTime
        {
            get
            {
                float remainTime = 0.0f;
                float elapsedTime = Time.realtimeSinceStartup - m_startDownloadTime;
                if(elapsedTime > 0.0f && ProgressiveDownloadedSize > 0 && m_requiredDownloadSize > ProgressiveDownloadedSize)
                    remainTime = (m_requiredDownloadSize - ProgressiveDownloadedSize)*elapsedTime/(ProgressiveDownloadedSize);
                return remainTime;
            }
        }

		/// <summary>
		/// Draws a red notice with the tag, times and byte counts while a build with an embedded
		/// version tag is not ready yet.
		/// </summary>
		private void OnGUI()
        {
            if (g_isVersionTagEmbeddedToBuild && !m_isReady)
            {
                GUI.skin.box.normal.background = Texture2D.whiteTexture;
                GUI.Box(new Rect(10, 10, Screen.width, 200), GUIContent.none);

                float elapsedTime = Time.realtimeSinceStartup - m_startDownloadTime;
                GUI.contentColor = Color.red;
                GUI.Label(new Rect(10, 10, Screen.width, 70), "Resource downloader is in test mode. Do not release this build!");
                GUI.Label(new Rect(10, 30, Screen.width, 70), "Version tag: " + g_resourceVersioningTag);
                GUI.Label(new Rect(10, 50, Screen.width, 70), "Elapsed time: " + (int)elapsedTime + " seconds");
                GUI.Label(new Rect(10, 70, Screen.width, 70), "Estimated time: " + (int)EstimatedRemainTime + " seconds");
                GUI.Label(new Rect(10, 90, Screen.width, 70), "Downloading... " + ProgressiveDownloadedSize / 1024 + "kbs / " + m_requiredDownloadSize / 1024 + "kb(s)");
                // The list of current files is shown only after at least one entry has been handed
                // out.
                if(m_downloadCount > 0 && m_downloadCount <= m_downloadingEntries.Count)
                {
                    string currentFiles = "Current files: ";
                    string[] keys = m_downloadingEntryNames.ToArray();
                    foreach(string e in keys)
                    {
                        currentFiles += Path.GetFileName(e) + ", ";
                    }
                    GUI.Label(new Rect(10, 110, Screen.width, 70), currentFiles);
                }
            }
        }
    };

    /// <summary>
    /// One row of the resource database. It is keyed by Name in g_localBundleEntries and built
    /// from, or packed back into, a TableBlob.
    /// </summary>
    public class Entry
    {
        public string   Name;
        public string   GUID;
        public uint     Crc;
        public int      Group;
        public uint     FileSize;
        public string   ZipArchive;
        public uint     ZipOffset;
        public uint     ZipLength;
        public string[] Dependencies;
        /// <summary>
        /// DownloadedData, IsUpdated and IsStillRequired live only in memory. Pack does not write
        /// them, so entries read back from disk start with IsUpdated false.
        /// </summary>
        public byte[]   DownloadedData;
        public bool     IsUpdated;
        public ResourceFileType		ResourceFileType;
        public ResourceEntryType	ResourceType;
        public bool     IsStillRequired;

        public Entry()
        {
            Name = string.Empty;
            GUID = string.Empty;
            Crc = 0;
            Group = 1;
            FileSize = 0;
            ZipArchive = string.Empty;
            ZipOffset = 0;
            ZipLength = 0;
            IsUpdated = false;
            IsStillRequired = false;
            Dependencies = null;
            ResourceFileType = global::ResourceFileType.RAW;
            ResourceType = ResourceEntryType.Other;
        }

        /// <summary>
        /// Keys missing from the row get the defaults after each ?? operator. With a null row,
        /// every field keeps its language default, including a null Name, so IsValid is false.
        /// </summary>
        public Entry(TableBlob table)
        {
            if(table != null)
            {
                Name = (string)(table["Name"] ?? string.Empty);
                GUID = (string)(table["GUID"] ?? string.Empty);
                Crc = (uint)(table["Crc"] ?? 0);
                Group = (int)(table["Group"] ?? 1); // group 0 is for non-populating resources
                FileSize = (uint)(table["FileSize"] ?? 0);

                ZipArchive = (string)(table["ZipArchive"] ?? string.Empty);
                if(ZipArchive != null && ZipArchive.Length > 0)
                {
                    ZipOffset = (uint)(table["ZipOffset"] ?? string.Empty);
                    ZipLength = (uint)(table["ZipLength"] ?? string.Empty);
                }

                ResourceFileType = (ResourceFileType)(int)(table["ResourceFileType"] ?? 0);
                ResourceType = (ResourceEntryType)(int)(table["ResourceType"] ?? 0);
                // Dependencies stays null when the row has no Dependencies table.
                Dependencies = LoadDependencies((TableBlob)table["Dependencies"]);
            }

            // Passing null makes the extension check use Name.
            CheckExtensionForResourceType(null);
        }

        /// <summary>
        /// Applies only while ResourceType is Other, so a type stored in the database is never
        /// overridden. The comparisons are case-sensitive. Example: "ui/icon.png" becomes Texture,
        /// while "ui/icon.PNG" stays Other.
        /// </summary>
        public void CheckExtensionForResourceType(string fullName)
        {
            if(ResourceType == ResourceEntryType.Other)
            {
                string fileExtension = Path.GetExtension(string.IsNullOrEmpty(fullName)? Name: fullName);

                // Determine resource type
                if(!string.IsNullOrEmpty(fileExtension))
                {
                    if(fileExtension.Equals(".png") || fileExtension.Equals(".jpg"))
                    {
                        ResourceType = ResourceEntryType.Texture;
                    }
                    else if(fileExtension.Equals(".anim") || fileExtension.Equals(".controller"))
                    {
                        ResourceType = ResourceEntryType.Animation;
                    }
                    else if(fileExtension.Equals(".ttf") || fileExtension.Equals(".odt") || fileExtension.Equals(".otf"))
                    {
                        ResourceType = ResourceEntryType.Font;
                    }
                    else if(fileExtension.Equals(".usm"))
                    {
                        ResourceType = ResourceEntryType.CriWareMovie;
                    }
                    else if(fileExtension.Equals(".acb") || fileExtension.Equals(".awb"))
                    {
                        ResourceType = ResourceEntryType.CriWareSound;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the values in the table's enumeration order. The result has one slot per table
        /// element, or is null when there is no table.
        /// </summary>
        private static string[] LoadDependencies(TableBlob table)
        {
            string[] deps = null;
            if(table != null)
            {
                deps = new string[table.Count];
                int count = 0;
                foreach(KeyValuePair<uint, VariantValue> kvp in table)
                {
                    deps[count] = (string)kvp.Value;
                    count++;
                }
            }
            return deps;
        }

        /// <summary>
        /// Two entries match when both Crc and FileSize are equal. For archive entries,
        /// IsResourceNeedDownload also compares ZipOffset and ZipLength.
        /// </summary>
        public bool Match(Entry other)
        {
            return (Crc == other.Crc && FileSize == other.FileSize);
        }

        /// <summary>
        /// Writes the keys the TableBlob constructor reads. The archive fields are written only
        /// when ZipArchive is non-empty, and Dependencies only when non-null.
        /// </summary>
        public TableBlob Pack()
        {
            TableBlob table = new TableBlob();
            table.Add("Name", Name);
            table.Add("GUID", GUID);
            table.Add("Crc", Crc);
            table.Add("Group", Group);
            table.Add("FileSize", FileSize);
            
            if(ZipArchive != null && ZipArchive.Length > 0)
            {
                table.Add("ZipArchive", ZipArchive);
                table.Add("ZipOffset", ZipOffset);
                table.Add("ZipLength", ZipLength);
            }
            
            table.Add("ResourceFileType", (int)ResourceFileType);
            table.Add("ResourceType", (int)ResourceType);

            if(Dependencies != null)
                table.Add("Dependencies", SaveDependencies(Dependencies));

            return table;
        }

        /// <summary>
        /// Each dependency name is stored as both key and value; LoadDependencies reads back only
        /// the values.
        /// </summary>
        private static TableBlob SaveDependencies(string[] list)
        {
            TableBlob table = new TableBlob();
            foreach(string s in list)
                table.Add(s, s);
            return table;
        }

        /// <summary>
        /// Entries with an empty name are dropped by LoadLocalEntries and SaveLocalEntries, and are
        /// never downloaded.
        /// </summary>
        public bool IsValid
        {
            get{return !string.IsNullOrEmpty(Name);}
        }
    };

    /// <summary>
    /// Becomes part of every resource URL. The controller stays in INIT until this is non-empty.
    /// </summary>
    public static string g_resourceVersioningTag = string.Empty;
    private static int g_mode = MODE_RELEASE;
    private static string g_testCachePath = string.Empty;

    public static string g_downloadURL = "http://cdn.example/Resourcesv2";
    /// <summary>
    /// When true, the tag comes from the client settings, SetVersionTag is ignored and OnGUI shows
    /// its notice.
    /// </summary>
    public static bool g_isVersionTagEmbeddedToBuild = false;

    /// <summary>
    /// Project folder searched by direct-mode lookups when Resources.Load finds nothing.
    /// </summary>
    private static string g_excludedResourcesFolder = "Assets/ExtraBundlePack/Resources";

    /// <summary>
    /// At most one controller is referenced here. DownloadResources replaces it, and
    /// WaitForAvailability creates one only when none exists.
    /// </summary>
    private static ResourcesDownloadController g_downloader = null;

    /// <summary>
    /// Saved by Init and restored by StopDownloadResources after DownloadResources has kept the
    /// screen awake.
    /// </summary>
    private static int g_oldSleepTimeOut;

    private static bool g_hasInitialized = false;

    private static string g_cachePath = Application.persistentDataPath;
    public static bool IsDebug
    {
        get { return g_isDebug; }
        set { g_isDebug = value; }
    }
    private static bool g_isDebug = false;

    /// <summary>
    /// Local database keyed by asset path. It is loaded from files.bin, updated as entries are
    /// confirmed or downloaded, and written back by SaveLocalEntries.
    /// </summary>
    private static Dictionary<string, Entry> g_localBundleEntries = new Dictionary<string, Entry>();
    /// <summary>
    /// Main assets kept by path when a Load call asks for caching. Later loads of that path return
    /// the cached object without opening bundles.
    /// </summary>
    private static Dictionary<string, UnityEngine.Object> g_loadedResources = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Every entry of the remote database examined by the last Init pass, whatever its group.
    /// </summary>
    private static List<Entry> g_requestingEntries = new List<Entry>();
    private static TableBlob g_secretKeys = null;


    /// <summary>
    /// In test mode only, reloads the local database and records every row of the test files.bin as
    /// up to date, without a controller.
    /// </summary>
    public static void QuickInitForTesting()
    {
        if(g_mode == MODE_TEST)
        {
            LoadLocalEntries();
            byte[] data = File.ReadAllBytes(g_testCachePath + "/files.bin");
            TableBlob table = new TableBlob(data, CRYPTO_KEY);
            if(table != null)
            {
                foreach (KeyValuePair<uint, VariantValue> kvp in table)
                {
                    TableBlob row = (TableBlob)kvp.Value;
                    if (row != null)
                    {
                        Entry entry = new Entry(row);
                        UpdateLocalEntry(entry);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs once; later calls return at the guard. It must run before LoadFromServer will use the
    /// local database.
    /// </summary>
    public static void Init()
    {
        if(g_hasInitialized)
            return;

        g_oldSleepTimeOut = Screen.sleepTimeout;

        // systemMemorySize is in megabytes. For example, 1024 gives 4 jobs, 600 gives 3, and 256
        // gives 2 jobs with 2 MB thresholds.
        if (SystemInfo.systemMemorySize >= 768)
        {
            MAX_DOWNLOAD_JOBS = 4;
            DOWNLOADED_SIZE_TO_SAVE_ENTRIES = 1024 * 1024 * 4;
            DOWNLOADED_SIZE_TO_FLUSH = 1024 * 1024 * 6;
        }
        else if (SystemInfo.systemMemorySize >= 512)
        {
            MAX_DOWNLOAD_JOBS = 3;
            DOWNLOADED_SIZE_TO_SAVE_ENTRIES = 1024 * 1024 * 4;
            DOWNLOADED_SIZE_TO_FLUSH = 1024 * 1024 * 4;
        }
        else
        {
            MAX_DOWNLOAD_JOBS = 2;
            DOWNLOADED_SIZE_TO_SAVE_ENTRIES = 1024 * 1024 * 2;
            DOWNLOADED_SIZE_TO_FLUSH = 1024 * 1024 * 2;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TEXTURE_FORMAT_OVERRIDE = ETextureFormatOverride.None;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            TEXTURE_FORMAT_OVERRIDE = ETextureFormatOverride.None;
        }

        LoadClientConfigs();
        LoadLocalEntries();

        g_downloader = null;
        g_hasInitialized = true;
    }
    
    /// <summary>
    /// Without the ResourcesClient asset, the current tag, URL and secrets stay as they are. The
    /// embedded tag is taken only when the build flag in the asset is set.
    /// </summary>
    private static void LoadClientConfigs()
    {
        TextAsset clientConfigs = Resources.Load<TextAsset>("ResourcesClient");
        if (clientConfigs != null && clientConfigs.bytes != null)
        {
            TableBlob client = new TableBlob(clientConfigs.bytes, CRYPTO_KEY);
            g_isVersionTagEmbeddedToBuild = (bool)(client["IsVersionTagEmbeddedToBuild"] ?? false);
            if (g_isVersionTagEmbeddedToBuild)
            {
                g_resourceVersioningTag = (string)(client["VersioningTag"] ?? g_resourceVersioningTag);
            }
            // Submission settings, when enabled, take precedence over the URL in the client
            // settings.
            if(GameSetting.SubmissionInfo.EnableSubmission)
            {
                g_downloadURL = GameSetting.SubmissionInfo.MediaServerDomainName;
            }
            else
            {
                g_downloadURL = (string)(client["DownloadURL"] ?? g_downloadURL);
            }
            g_secretKeys = (TableBlob)client["Secret"];
        }
    }

    /// <summary>
    /// Returns an empty string when no secret table was loaded.
    /// </summary>
    public static string GetSecretKey(string name)
    {
        if (g_secretKeys != null)
        {
            return (string)g_secretKeys[name];
        }
        return string.Empty;
    }

    /// <summary>
    /// Ignored when the build carries its own tag, so an embedded tag cannot be replaced at run
    /// time.
    /// </summary>
    public static void SetVersionTag(string versionTag)
    {
        if(!g_isVersionTagEmbeddedToBuild)
        {
            if (g_isDebug)
                Debug.Log("version" + versionTag);
            g_resourceVersioningTag = versionTag;
        }
    }

    public static string GetCurrentVersionTag()
    {
        return g_resourceVersioningTag;
    }

    /// <summary>
    /// In direct or test mode the callback fires immediately with ERROR_NONE. Otherwise any running
    /// controller is stopped and a new one is started. Example: group 1 gives mask 1, and group 0
    /// means every group.
    /// </summary>
    public static bool DownloadResources(int group, Action<int> downloadFinished, Action<int> downloadStarted = null)
    {
        if (g_mode == MODE_DIRECT || g_mode == MODE_TEST)
        {
            // Don't need to download to specified location
            downloadFinished(ERROR_NONE);
            return true;
        }

        StopDownloadResources();

        // The screen stays awake until StopDownloadResources restores the saved timeout; finishing
        // the pass alone does not restore it.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameObject go = new GameObject();
        g_downloader = go.AddComponent<ResourcesDownloadController>();
        g_downloader.DownloadStarted = downloadStarted;
        g_downloader.DownloadFinished = downloadFinished;
        g_downloader.RequireGroup = (group == 0? 0: 1 << (group - 1));
        return true;
    }

    public static void StopDownloadResources()
    {
        if (g_downloader != null)
        {
            g_downloader.Close();
            GameObject.Destroy(g_downloader.gameObject);
            g_downloader = null;
        }

        Screen.sleepTimeout = g_oldSleepTimeOut;
    }

    /// <summary>
    /// Restarts only a controller that has finished a pass; a running pass is left alone.
    /// </summary>
    public static void RetryDownloadResources()
    {
        if (g_downloader != null && !g_downloader.IsWorking)
        {
            g_downloader.Retry();
        }
    }

    public static bool IsDownloading()
    {
        return (g_downloader != null && g_downloader.IsWorking);
    }

    public static bool HasInit()
    {
        return g_hasInitialized;
    }

    public static bool IsCurrentDownloadReady()
    {
        return (g_downloader != null && g_downloader.IsReady);
    }

    public static int CurrentRequiredDownloadSize()
    {
        if (g_downloader != null)
        {
            return g_downloader.RequiredDownloadSize;
        }
        return 0;
    }

    public static int TotalResourcesSize()
    {
        if (g_downloader != null)
        {
            return g_downloader.TotalResourcesSize;
        }
        return 0;
    }

    // Get total size of entries that belongs to "group"
    // Does not have to instantiate a downloader
    public static int TotalResourcesGroupSize(int group)
    {
        int requireGroup = (group == 0? 0: 1 << (group - 1));
        int totalSize = 0;
        foreach(Entry e in g_requestingEntries)
        {
            if((e.Group & requireGroup) == requireGroup)
                totalSize += (int)e.FileSize;
        }

        return totalSize;
    }

    public static int CurrentDownloadedSize()
    {
        if (g_downloader != null)
        {
            return g_downloader.DownloadedSize;
        }
        return 0;
    }

    public static int CurrentProgressiveDownloadedSize()
    {
        if (g_downloader != null)
        {
            return g_downloader.ProgressiveDownloadedSize;
        }
        return 0;
    }

    public static int Error()
    {
        if (g_downloader != null)
        {
            return g_downloader.ErrorCode;
        }
        return ERROR_NONE;
    }

	/// <summary>
	/// Checks only the local database, not whether the file is on disk.
	/// </summary>
	public static bool HasResource(string path)
	{
		return g_localBundleEntries.ContainsKey(path);
	}

	/// <summary>
	/// True only for entries confirmed or downloaded in this session, because IsUpdated is not
	/// saved to disk.
	/// </summary>
	public static bool IsResourceUpToDate(string path)
	{
		Entry entry = null;
		g_localBundleEntries.TryGetValue(path, out entry);
		return (entry != null && entry.IsUpdated);
	}

    /// <summary>
    /// Returns true for an empty array. With checkForUpdates, every path must have been confirmed
    /// in this session.
    /// </summary>
    public static bool CheckAlreadyAvailable(string[] paths, bool checkForUpdates = false)
    {
        if(checkForUpdates)
        {
            foreach(string s in paths)
            {
                if(!IsResourceUpToDate(s))
                    return false;
            }
        }
        else
        {
            foreach(string s in paths)
            {
                if(!HasResource(s))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Nulls the caller's array slots for paths already present, and Init skips those slots.
    /// Returns false without using the callback when a controller already exists.
    /// </summary>
    public static bool WaitForAvailability(string[] paths, Action<int, float> downloadProgress, bool checkForUpdates)
    {
        if (g_mode == MODE_DIRECT)
        {
            downloadProgress(STATUS_DONE, 1.0f);
            return true;
        }

        if(!checkForUpdates)
        {
            for(int i = paths.Length - 1; i >= 0; i--)
            {
                if(HasResource(paths[i]))
                    paths[i] = null;
            }
        }

        if(g_downloader == null)
        {
            // No downloader exist, create a new one
            GameObject go = new GameObject();
            g_downloader = go.AddComponent<ResourcesDownloadController>();
            g_downloader.RequiredAssetPaths = paths;
            g_downloader.DownloadProgress = downloadProgress;
            g_downloader.RequireGroup = 0;
            return true;
        }
        return false; // downloader has already exist
    }

	/// <summary>
	/// The caller owns and must dispose the returned stream. For archive entries it is positioned
	/// at ZipOffset, and reading should stop after ZipLength bytes.
	/// </summary>
	public static Stream GetResourceStream(string path)
	{
		if(g_mode == MODE_DIRECT)
		{
			// Direct mode first looks for a project file with any extension and opens the first
			// match relative to the project folder.
			List<string> files = SearchForFiles(g_excludedResourcesFolder + "/" + path);
			if(files.Count > 0)
			{
				return new FileStream(Application.dataPath + "/../" + files[0], FileMode.Open, FileAccess.Read);
			}
		}

		Entry entry = null;
		g_localBundleEntries.TryGetValue(path, out entry);
		if(entry != null)
		{
			if(!string.IsNullOrEmpty(entry.ZipArchive))
			{
				string bundlePath = (g_mode == MODE_RELEASE? g_cachePath: g_testCachePath) + "/" + entry.ZipArchive;
				if(!File.Exists(bundlePath))
					return null;

				Stream stream = new FileStream(bundlePath, FileMode.Open, FileAccess.Read);
				stream.Seek(entry.ZipOffset, SeekOrigin.Begin);
				return stream;
			}
			else if(g_mode == MODE_TEST)
			{
				return new FileStream(g_testCachePath + "/" + entry.GUID + ".bin", FileMode.Open, FileAccess.Read);
			}
			else if(g_mode == MODE_RELEASE)
			{
				return new FileStream(g_cachePath + "/" + entry.GUID + ".bin", FileMode.Open, FileAccess.Read);
			}
		}
		return null;
	}

	/// <summary>
	/// In test or release mode this returns the entry's GUID.bin path under the matching cache
	/// folder; otherwise it returns null.
	/// </summary>
	public static string GetResourceDirectPath(string path)
	{
		if(g_mode == MODE_DIRECT)
		{
			List<string> files = SearchForFiles(g_excludedResourcesFolder + "/" + path);
			if(files.Count > 0)
			{
				return Application.dataPath + "/../" + files[0];
			}
		}
		
		Entry entry = null;
		g_localBundleEntries.TryGetValue(path, out entry);
		if(entry != null)
		{
			if(g_mode == MODE_TEST)
			{
				return g_testCachePath + "/" + entry.GUID + ".bin";
			}
			else if(g_mode == MODE_RELEASE)
			{
				return g_cachePath + "/" + entry.GUID + ".bin";
			}
		}

		return null;
	}

    /// <summary>
    /// Loads synchronously, so the callback runs before this method returns.
    /// </summary>
    public static void Load(string path, Action<UnityEngine.Object> callback, bool cacheAsset = false)
    {
        UnityEngine.Object obj = Load(path, cacheAsset);
        if (callback != null)
        {
            callback(obj);
        }
    }

    public static void Load(string path, Action<UnityEngine.Object> callback, Type systemTypeInstance, bool cacheAsset = false)
    {
        UnityEngine.Object obj = Load(path, systemTypeInstance, cacheAsset);
        if (callback != null)
        {
            callback(obj);
        }
    }

    public static UnityEngine.Object Load(string path, bool cacheAsset = false)
    {
        if (g_mode == MODE_RELEASE || g_mode == MODE_TEST)
        {
            return LoadFromServer(path, cacheAsset);
        }
        return LoadDirectly(path);
    }

    public static UnityEngine.Object Load(string path, Type systemTypeInstance, bool cacheAsset = false)
    {
        if (g_mode == MODE_RELEASE || g_mode == MODE_TEST)
        {
            return LoadFromServer(path, cacheAsset, systemTypeInstance);
        }
        return LoadDirectly(path, systemTypeInstance);
    }

    /// <summary>
    /// Always caches the asset. The explicit cast throws if the loaded object is not a T, while
    /// null passes through.
    /// </summary>
    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        if (g_mode == MODE_RELEASE || g_mode == MODE_TEST)
        {
            return (T)LoadFromServer(path, true, typeof(T));
        }
        return (T)LoadDirectly(path, typeof(T));
    }

    /// <summary>
    /// Tries Resources.Load first. Only on a miss does it search the project folder and load the
    /// first non-.meta match by asset path.
    /// </summary>
    public static UnityEngine.Object LoadDirectly(string path, System.Type sytemTypeInstance = null)
    {
        UnityEngine.Object obj = null;
        if (sytemTypeInstance == null)
        {
            // Load(string path, bool cacheAsset = false)
            obj = Resources.Load(path);
            if (obj == null)
            {
                List<string> files = SearchForFiles(g_excludedResourcesFolder + "/" + path);
                if (files.Count > 0)
                {
                    obj = Resources.LoadAssetAtPath(files[0], typeof(UnityEngine.Object));
                }
            }
            return obj;
        }
        else
        {
            // Load(string path, Type systemTypeInstance, bool cacheAsset = false)
            obj = Resources.Load(path, sytemTypeInstance);
            if (obj == null)
            {
                List<string> files = SearchForFiles(g_excludedResourcesFolder + "/" + path);
                if (files.Count > 0)
                {
                    obj = Resources.LoadAssetAtPath(files[0], sytemTypeInstance);
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// The third callback argument is true only for the last path. An empty array produces no
    /// callbacks.
    /// </summary>
    public static void Load(string[] paths, Action<string, UnityEngine.Object, bool> callback, bool cacheAsset = false)
    {
        if (g_mode == MODE_RELEASE || g_mode == MODE_TEST)
        {
            LoadFromServer(paths, callback, cacheAsset);
        }
        else
        {
            int count = paths.Length;
            for (int i = 0; i < count - 1; i++)
            {
                string path = paths[i];
                UnityEngine.Object obj = Load(path, cacheAsset);
                if (callback != null)
                    callback(path, obj, false);   // do not release
            }
            if (count > 0)
            {
                int last = count - 1;
                string path = paths[last];
                UnityEngine.Object obj = Load(path, cacheAsset);
                if (callback != null)
                    callback(path, obj, true);   // last item
            }
        }
    }

    /// <summary>
    /// All paths share one list of opened bundles, so a dependency used by several paths opens only
    /// once. Every bundle is unloaded with false after the last callback, keeping the loaded
    /// objects alive while freeing bundle data.
    /// </summary>
    public static void LoadFromServer(string[] paths, Action<string, UnityEngine.Object, bool> callback, bool cacheAsset)
    {
        int count = paths.Length;
        UnityEngine.Object mainAsset = null;
        List<string> loadedPaths = new List<string>();
        List<AssetBundle> loadedBundles = new List<AssetBundle>();
        AssetBundle bundle = null;
        for (int i = 0; i < count; i++)
        {
            string path = paths[i];
            // Before Init, or for paths missing from the local database, the asset is loaded
            // directly instead.
            if (g_hasInitialized && HasResource(path))
            {
                if (!g_loadedResources.ContainsKey(path))
                {
                    // Load bundle
                    Entry entry = g_localBundleEntries[path];

                    // Load dependencies
                    string[] dependencies = entry.Dependencies;
                    if (dependencies != null)
                    {
                        foreach (string t in dependencies)
                        {
                            if (!loadedPaths.Contains(t))
                            {
                                loadedPaths.Add(t);
                                bundle = LoadBundle(t);
                                if (bundle == null && g_isDebug == true)
                                {
                                    Debug.Log("MISSING BUNDLE : " + t);
                                }
                                // Null bundles are still added, so loadedBundles[i] always belongs
                                // to loadedPaths[i]; the main-bundle lookup below relies on this.
                                loadedBundles.Add(bundle);
                            }
                        }
                    }

                    // Load main bundle
                    int pathID = loadedPaths.IndexOf(path);
                    // If the path was opened earlier as some entry's dependency, that bundle is
                    // reused rather than opened twice.
                    if (pathID >= 0)
                    {
                        // We have loaded this entry through its dependencies
                        bundle = loadedBundles[pathID];
                    }
                    else
                    {
                        bundle = LoadBundle(path);
                        loadedPaths.Add(path);
                        loadedBundles.Add(bundle);
                    }

                    mainAsset = null;
                    if (bundle != null)
                    {
                        mainAsset = bundle.mainAsset;
                    }

                    if (cacheAsset)
                    {
                        g_loadedResources.Add(path, mainAsset);
                    }
                }
                else
                {
                    mainAsset = g_loadedResources[path];
                }
            }
            else
            {
                mainAsset = LoadDirectly(path);
            }

            if (callback != null)
                callback(path, mainAsset, (i == count-1));   // release dependencies on last line
        }

        int lastItem = loadedBundles.Count;
        for (int i = 0; i < lastItem; i++)
        {
            bundle = loadedBundles[i];
            if (bundle != null)
            {
                bundle.Unload(false);
            }
        }
        loadedPaths = null;
        loadedBundles = null;
    }

    /// <summary>
    /// Dependencies are opened before the main bundle and unloaded after it. With a type, the first
    /// object of that type is returned; otherwise the main asset is.
    /// </summary>
    public static UnityEngine.Object LoadFromServer(string path, bool cacheAsset, System.Type sytemTypeInstance = null)
    {
        if (g_hasInitialized && HasResource(path))
        {
            UnityEngine.Object mainAsset;
            if (!g_loadedResources.ContainsKey(path))
            {
                Entry entry = g_localBundleEntries[path];

                // Load dependencies
                AssetBundle[] dependencyBundles = LoadDepencies(entry.Dependencies);

                // Load bundle
                AssetBundle bundle = LoadBundle(path);
                if (bundle == null)
                {
                    mainAsset = null;
                }
                else if (sytemTypeInstance == null)
                {
                    mainAsset = bundle.mainAsset;
                }
                else
                {
                    mainAsset = bundle.LoadAll(sytemTypeInstance)[0];
                }

                if (cacheAsset)
                {
                    g_loadedResources.Add(path, mainAsset);
                }

                if (bundle != null)
                {
                    // Unload(false) frees the bundle but keeps the object already taken from it.
                    bundle.Unload(false);
                    bundle = null;
                }

                UnloadDependencies(dependencyBundles);
                dependencyBundles = null;
            }
            else
            {
                mainAsset = g_loadedResources[path];
            }
            return mainAsset;
        }
        return LoadDirectly(path, sytemTypeInstance);
    }

    /// <summary>
    /// Unloads every cached asset object and empties the cache.
    /// </summary>
    public static void UnloadAllAssets()
    {
        foreach (KeyValuePair<string, UnityEngine.Object> kvp in g_loadedResources)
        {
            Resources.UnloadAsset(kvp.Value);
        }
        g_loadedResources.Clear();
    }

    /// <summary>
    /// Clears the cache first, dropping its references before Unity looks for unreferenced assets.
    /// </summary>
    public static void UnloadUnusedAssets()
    {
        g_loadedResources.Clear();
        Resources.UnloadUnusedAssets();
    }

    public static void ClearLoadedResourcesCache()
    {
        g_loadedResources.Clear();
    }

    /// <summary>
    /// Acts only on assets cached under that path.
    /// </summary>
    public static void UnloadAsset(string path)
    {
        UnityEngine.Object obj = null;
        g_loadedResources.TryGetValue(path, out obj);
        if (obj != null)
        {
            Resources.UnloadAsset(obj);
            g_loadedResources.Remove(path);
        }
    }

    /// <summary>
    /// Removes the first cache entry holding this object, then unloads the object whether or not it
    /// was cached.
    /// </summary>
    public static void UnloadAsset(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return;
        }
        foreach (KeyValuePair<string, UnityEngine.Object> kvp in g_loadedResources)
        {
            if (kvp.Value == obj)
            {
                g_loadedResources.Remove(kvp.Key);
                break;
            }
        }
        Resources.UnloadAsset(obj);
    }

    private static void UnloadDependencies(AssetBundle[] bundles)
    {
        if (bundles != null)
        {
            int count = bundles.Length;
            for (int i = 0; i < count; i++)
            {
                if (bundles[i] != null)
                {
                    bundles[i].Unload(false);
                }
                bundles[i] = null;
            }
        }
    }

    /// <summary>
    /// The returned array lines up with the dependency names, and bundles that fail to open stay
    /// null in their slot. UnloadDependencies releases them.
    /// </summary>
    private static AssetBundle[] LoadDepencies(string[] dependencies)
    {
        AssetBundle[] bundles = null;
        if (dependencies != null)
        {
            bundles = new AssetBundle[dependencies.Length];
            int count = 0;
            foreach (string path in dependencies)
            {
                bundles[count] = LoadBundle(path);
                if (bundles[count] == null && g_isDebug == true)
                {
                    Debug.Log("MISSING! " + path);
                }
                count++;
            }
        }
        return bundles;
    }

    /// <summary>
    /// Starts from an empty dictionary. With no database file, the dictionary stays empty, so every
    /// entry counts as missing.
    /// </summary>
    private static void LoadLocalEntries()
    {
        g_localBundleEntries.Clear();
        if(g_mode == MODE_RELEASE)
        {
            string filePath = g_cachePath + "/files.bin";

            if(File.Exists(filePath))
            {
                byte[] data = File.ReadAllBytes(filePath);
                TableBlob table = new TableBlob(data, CRYPTO_KEY);

                foreach (KeyValuePair<uint, VariantValue> kvp in table)
                {
                    Entry entry = new Entry((TableBlob)kvp.Value);
                    if(entry.IsValid)
                        g_localBundleEntries.Add(entry.Name, entry);
                }
            }
        }
        else if(g_mode == MODE_TEST)
        {
            string filePath = g_testCachePath + "/files.bin";

            if(File.Exists(filePath))
            {
                byte[] data = File.ReadAllBytes(filePath);
                TableBlob table = new TableBlob(data, CRYPTO_KEY);

                foreach (KeyValuePair<uint, VariantValue> kvp in table)
                {
                    Entry entry = new Entry((TableBlob)kvp.Value);
                    if(entry.IsValid)
                        g_localBundleEntries.Add(entry.Name, entry);
                }
            }
        }
    }

    /// <summary>
    /// Release mode only. It rewrites the whole file with every valid local entry, including ones
    /// no longer listed remotely.
    /// </summary>
    private static void SaveLocalEntries()
    {
        if(g_mode == MODE_RELEASE)
        {
            if (g_isDebug)
                Debug.Log("SAVE LOCAL ENTRIES!");

            TableBlob table = new TableBlob();
            foreach(KeyValuePair<string, Entry> kvp in g_localBundleEntries)
            {
                Entry entry = kvp.Value;
                if(entry != null && entry.IsValid)
                {
                    table.Add(entry.Name, entry.Pack());
                }
            }

            string filePath = g_cachePath + "/files.bin";
            File.WriteAllBytes(filePath, table.Pack(CRYPTO_KEY));
        }
    }
    
    /// <summary>
    /// Returns false when the local copy can be reused, and also records that entry as up to date.
    /// An entry with an empty name always returns true.
    /// </summary>
    private static bool IsResourceNeedDownload(Entry entry)
    {
        bool isNeedToDownload = true;

        if(entry.IsValid)
        {
            // A standalone file is reused when GUID.bin exists and the local record matches on Crc
            // and FileSize.
            if(string.IsNullOrEmpty(entry.ZipArchive))
            {
                string bundlePath = g_cachePath + "/" + entry.GUID + ".bin";

                if(File.Exists(bundlePath))
                {
                    Entry oldEntry = null;
                    if(!g_localBundleEntries.TryGetValue(entry.Name, out oldEntry))
                        oldEntry = null;

                    if(oldEntry != null && oldEntry.Match(entry))
                    {
                        isNeedToDownload = false;
                    }
                }
            }
            else
            {
                // An archive entry also needs equal ZipOffset and ZipLength, and the archive file
                // must still exist.
                Entry oldEntry = null;
                if(!g_localBundleEntries.TryGetValue(entry.Name, out oldEntry))
                    oldEntry = null;

                if(oldEntry != null && oldEntry.Match(entry) && oldEntry.ZipOffset == entry.ZipOffset && oldEntry.ZipLength == entry.ZipLength)
                {
                    isNeedToDownload = false;
                }

                if(!isNeedToDownload)
                {
                    string archivePath = g_cachePath + "/" + entry.ZipArchive;
                    isNeedToDownload = !File.Exists(archivePath);
                }
            }

            if(!isNeedToDownload)
            {
                // No need to download, immediately recognized as updated
                UpdateLocalEntry(entry);
            }
        }
        return isNeedToDownload;
    }

    /// <summary>
    /// Returns null for paths missing from the local database, for a missing archive and for file
    /// types other than the bundle types.
    /// </summary>
    public static AssetBundle LoadBundle(string path)
    {
        if(HasResource(path))
        {
            Entry entry = g_localBundleEntries[path];

            if(!string.IsNullOrEmpty(entry.ZipArchive))
            {
                string archivePath = (g_mode == MODE_RELEASE? g_cachePath: g_testCachePath) + "/" + entry.ZipArchive;
                if(!File.Exists(archivePath))
                    return null;
            
                byte[] data = null;
                // Reads only this entry's slice: ZipLength bytes starting at ZipOffset in the
                // shared archive.
                using(FileStream stream = new FileStream(archivePath, FileMode.Open, FileAccess.Read))
                {
                    stream.Seek(entry.ZipOffset, SeekOrigin.Begin);
                    data = new byte[entry.ZipLength];
                    stream.Read(data, 0, (int)entry.ZipLength);
                }
            
                switch(entry.ResourceFileType)
                {
                    case ResourceFileType.NON_COMPRESSED_BUNDLE:
                    case ResourceFileType.COMPRESSED_BUNDLE:
                        return AssetBundle.CreateFromMemoryImmediate(data);
                    case ResourceFileType.CLZF2_COMPRESSED_BUNDLE:
                    case ResourceFileType.CLZF2_NON_COMPRESSED_BUNDLE:
                        byte[] decompressed = CLZF2.Decompress(data);
                        data = null;
                        return AssetBundle.CreateFromMemoryImmediate(decompressed);
                    default:
					    return null;
                }
            }
            else
            {
                string guid = entry.GUID;
                string bundlePath = ((g_mode == MODE_RELEASE? g_cachePath: g_testCachePath)) + "/" + guid + ".bin";
                switch(entry.ResourceFileType)
                {
                case ResourceFileType.NON_COMPRESSED_BUNDLE:
                    // Uncompressed standalone bundles are opened from the file. The other types
                    // are read fully into memory, and the CLZF2 types are decompressed first.
                    return AssetBundle.CreateFromFile(bundlePath);
                case ResourceFileType.COMPRESSED_BUNDLE:
                    byte[] data = File.ReadAllBytes(bundlePath);
                    return AssetBundle.CreateFromMemoryImmediate(data);
                case ResourceFileType.CLZF2_COMPRESSED_BUNDLE:
                case ResourceFileType.CLZF2_NON_COMPRESSED_BUNDLE:
                    byte[] data2 = File.ReadAllBytes(bundlePath);
                    byte[] decompressed = CLZF2.Decompress(data2);
                    data2 = null;
                    return AssetBundle.CreateFromMemoryImmediate(decompressed);
                default:
                    return null;
                }
            }
        }
        return null;
    }

    private static void SetLocalEntryNoBackUp(Entry entry)
    {
    }

    /// <summary>
    /// The new Entry object replaces the old one, so later lookups see the new Crc, offsets and
    /// dependencies.
    /// </summary>
    private static void UpdateLocalEntry(Entry entry)
    {
        entry.IsStillRequired = true;
        entry.IsUpdated = true;
        
        if(g_localBundleEntries.ContainsKey(entry.Name))
            g_localBundleEntries[entry.Name] = entry;
        else
            g_localBundleEntries.Add(entry.Name, entry);
    }

    /// <summary>
    /// Rounds both sizes the same way before comparing. Example: 10 becomes (10 / 4 + 1) × 4 = 12,
    /// and 12 becomes 16, so 9 and 11 compare equal.
    /// </summary>
    private static bool VerifyEntry(Entry entry)
    {
        FileInfo finfo = new FileInfo(g_cachePath + "/" + entry.GUID + ".bin");
        int realFileSize = ((int)finfo.Length / 4 + 1)*4; // need to align at Device.getAssetFileSize
        finfo = null;
        
        int fileSize = ((int)entry.FileSize / 4 + 1)*4;
        return fileSize == realFileSize;
    }

	/// <summary>
	/// Appends "/" plus the version tag when one is set. With an empty tag the base URL is used
	/// alone.
	/// </summary>
	public static string GetResourcesBaseURL()
	{
		return g_downloadURL + (string.IsNullOrEmpty(g_resourceVersioningTag)? string.Empty: "/" + g_resourceVersioningTag);
	}

    /// <summary>
    /// Appends "/Android" whatever the platform.
    /// </summary>
    public static string GetResourcesURL()
    {
        return GetResourcesBaseURL() + "/Android";
    }

    /// <summary>
    /// True only when both the English and Japanese files are present.
    /// </summary>
    public static bool DoesLocalizationFileExist()
    {
        return File.Exists(GetLocalizationFilePath(SystemLanguage.English)) && File.Exists(GetLocalizationFilePath(SystemLanguage.Japanese));
    }

    public static void DeleteLocalizationFiles()
    {
        File.Delete(GetLocalizationFilePath(SystemLanguage.English));
        File.Delete(GetLocalizationFilePath(SystemLanguage.Japanese));
    }

    /// <summary>
    /// Fetches the two files one after the other. A failed request leaves any existing file
    /// untouched and does not stop the other request.
    /// </summary>
    public static IEnumerator DownloadLocalizationFiles()
    {
        WWW www = new WWW(GetResourcesBaseURL() + "/English.txt?_rev=" + GameFlowManager.Instance.LocalizationRevision);
        yield return www;
        if (www.error == null)
        {
            File.WriteAllBytes(g_cachePath + "/English.txt", www.bytes);
        }

        www = new WWW(GetResourcesBaseURL() + "/Japanese.txt?_rev=" + GameFlowManager.Instance.LocalizationRevision);
        yield return www;
        if (www.error == null)
        {
            File.WriteAllBytes(g_cachePath + "/Japanese.txt", www.bytes);
        }
    }

    public static string GetLocalizationFilePath(SystemLanguage language)
    {
        return g_cachePath + "/" + language.ToString() + ".txt";
    }

    public static bool DoesMasterDataFileExist()
    {
        return File.Exists(GetMasterDataFilePath());
    }

    public static void DeleteMasterDataFile()
    {
        File.Delete(GetMasterDataFilePath());
    }

    /// <summary>
    /// Saves the downloaded file. When its first four bytes match a fixed signature, it is
    /// encrypted with the "MasterData" secret key before writing; otherwise it is written
    /// unchanged.
    /// </summary>
    public static IEnumerator DownloadMasterDataFile()
    {
        if (g_isDebug)
            Debug.Log(GetResourcesBaseURL() + "/ClientMaster.bin");
        WWW www = new WWW(GetResourcesBaseURL() + "/ClientMaster.bin?_rev=" + GameFlowManager.Instance.MasterDataRevision);
        yield return www;
        if (www.error == null)
        {
            string fileName = GetMasterDataFilePath();
            byte[] data = www.bytes;
            if (data[0] == 0x50 && data[1] == 0x4B && data[2] == 0x03 && data[3] == 0x04)
            {
                string key = GetSecretKey("MasterData");
                File.WriteAllBytes(fileName, CryptoTools.Encrypt(data, CryptoTools.GetRijndaelManaged(key)));
            }
            else
            {
                File.WriteAllBytes(fileName, data);
            }
        }
    }

    public static string GetMasterDataFilePath()
    {
        return g_cachePath + "/a7843688bc3abfa77b4331970f13568z.bin";
    }

    // method for searching files based on different formats
    private static List<string> SearchForFiles(string path)
    {
        List<string> files = new List<string>();
        try
        {
            string[] searched = Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + ".*");
            foreach (string s in searched)
            {
                string extension = Path.GetExtension(s);
                if (!extension.Equals(".meta"))
                {
                    files.Add(s);
                }
            }
        }
        catch (System.Exception)
        {
        }
        return files;
    }

    /// <summary>
    /// Deletes the revision caches, the master data file, each file listed in the local database
    /// and then the database itself. The callback always runs, even with no database.
    /// </summary>
    public static IEnumerator DeleteAllDownloadedResources(Action cb)
    {
        GameFlowManager.DeleteRevisionCaches();

        string dbFile = g_cachePath + "/files.bin";
        
        if(File.Exists(dbFile))
        {
            byte[] data = File.ReadAllBytes(dbFile);
            TableBlob table = new TableBlob(data, CRYPTO_KEY);
            
            if(table != null)
            {
                List<Entry> entries = new List<Entry>();
                if (DoesMasterDataFileExist())
                {
                    File.Delete(GetMasterDataFilePath());
                }
                yield return null;

                int counter = 0;
                foreach(KeyValuePair<uint, VariantValue> kvp in table)
                {
                    TableBlob row = (TableBlob)kvp.Value;
                    if(row != null)
                    {
                        Entry entry = new Entry(row);
                        if(!string.IsNullOrEmpty(entry.ZipArchive))
                        {
                            string archivePath = g_cachePath + "/" + entry.ZipArchive;
                            if(File.Exists(archivePath))
                            {
                                File.Delete(archivePath);
                            }
                        }
                        else
                        {
                            string bundlePath = g_cachePath + "/" + entry.GUID + ".bin";
                            if(File.Exists(bundlePath))
                            {
                                File.Delete(bundlePath);
                            }
                        }
                    }

                    counter++;
                    // Yields a frame after every 101 rows so a large database does not stall one
                    // frame.
                    if(counter > 100)
                    {
                        counter = 0;
                        yield return null;
                    }
                }
            }
            
            File.Delete(dbFile);
        }

        if(cb != null)
            cb();
    }

    /// <summary>
    /// Any reachability other than NotReachable counts as connected.
    /// </summary>
    private static bool CheckConnectionAvailable()
    {
		return (Application.internetReachability != NetworkReachability.NotReachable);
    }
};

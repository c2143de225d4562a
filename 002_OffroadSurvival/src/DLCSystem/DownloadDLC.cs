/*
 * Downloads one DLC asset bundle over HTTP to a local file and can then load it, driving a loading
 * screen, texts and buttons along the way. DLCDownloader resolves the URL and file path for
 * bundleName from DLCManager in Start, so DownloadFile needs Start to have run first. The
 * WebClient callbacks only store progress and set the downloading, finished and cancelled flags.
 * Update reads those flags each frame to refresh the UI, and after a successful download with
 * loadBundle set it starts a coroutine that loads the bundle and raises onBundleLoaded. DLCContent
 * pairs a bundle name with its file path and the loaded AssetBundle.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using OffroadSurvival;

namespace DLCSystem
{
    [Serializable]
    public class DLCData
    {
        public string name;
    }

    public class DLCConfig : ScriptableObject
    {
        public List<DLCData> dlcList;
    }
    /// <summary>
    /// Name and path record for one bundle; its status properties are computed on each read rather
    /// than stored.
    /// </summary>
    public class DLCContent
    {
        string name;
        string path;
        public AssetBundle AssetBundle;

        public DLCContent(string name, string path)
        {
            this.name = name;
            this.path = path;
        }
        
        public string Path { get => path;}
        public string Name { get => name;}
        /// <summary>
        /// Checks the disk on every read, so it turns false again once the file is deleted.
        /// </summary>
        public bool IsDownloaded { get => File.Exists(path);}
        /// <summary>
        /// Becomes true only when AssetBundle is assigned, which LoadCurrentBundle does after a
        /// successful load.
        /// </summary>
        public bool IsLoaded { get => AssetBundle != null;}
    }
    
    public class DLCDownloader : MonoBehaviour
    {
        [Header("Informations")]
        public string bundleName;
        public bool onStart;
        public bool loadBundle; //if true, will be load for use

        [Header("Display")]
        private LoadingScreen loadingScreen;
        public Text progressText; //if null not uses
        public Text bytesText; //if null not uses

        [Header("Finish")]
        public GameObject finishedButton; //if null not uses
        public GameObject downloadButton; //if null not uses
        public GameObject downloadFrame; //if null not uses

        [Header("Events")]
        public UnityEvent onBundleLoaded; //if loadBundle == true
        public UnityEvent onError;
        public UnityEvent onDownloaded;
        public UnityEvent onStartLoaded;

        [Header("Options")] 
        public bool showBytes = true;
        /// <summary>
        /// uri, savePath and fileName are filled in Start from DLCManager; DownloadFile and the
        /// completion handler use them to write or delete the file.
        /// </summary>
        string uri;
        /// <summary>
        /// progress (0 to 100) and bytes are written by the WebClient progress callback and shown
        /// by Update.
        /// </summary>
        float progress;
        string bytes;
        /// <summary>
        /// Flags shared between the callbacks and Update: downloading while the transfer runs,
        /// finished once it ends or is cancelled (cleared after Update reacts), loadingBundle while
        /// the bundle loads.
        /// </summary>
        bool downloading;
        bool finished;
        bool loadingBundle;
        string savePath;
        string fileName;
        DLCContent currentDLC;

        /// <summary>
        /// Kept in a field so Update can show its progress while LoadCurrentBundle waits on it.
        /// </summary>
        private AssetBundleCreateRequest bundleRequest;
        
        // Use this for initialization
        void Start()
        {
            Debug.Log("DLCDownloader start");
            loadingScreen = GUIController.Instance.FoundScreen<LoadingScreen>();
            
            if (loadingScreen != null)
            {
                loadingScreen.UpdateProgress(0);
            }
            
            // currentDLC is null when DLCManager has no entry; in that case the bundle is never
            // loaded after the download.
            currentDLC = DLCManager.Instance.FoundDLC(bundleName);
            
            uri = DLCManager.Instance.GetDLCUrl(bundleName);
            string gamePath = DLCManager.Instance.GetDLCPath(bundleName);
            // The full path is split so that DownloadFile can rebuild it as savePath plus
            // fileName.
            fileName = Path.GetFileName(gamePath);
            savePath = Path.GetDirectoryName(gamePath);

            DirectoryInfo info = new DirectoryInfo(savePath);
            if (!info.Exists)
            {
                Directory.CreateDirectory(savePath);
            }

            if (onStart)
            {
                DownloadFile();
            }
        }

        /// <summary>
        /// Hides the download button, raises onStartLoaded and starts an asynchronous download into
        /// savePath/fileName with a new WebClient. The directory is created again in case it was
        /// removed after Start.
        /// </summary>
        public void DownloadFile()
        {
            if (downloadButton != null)
            {
                downloadButton.SetActive(false);
            }

            onStartLoaded?.Invoke();
            
            DirectoryInfo info = new DirectoryInfo(savePath);

            if (!info.Exists)
            {
                Directory.CreateDirectory(savePath);
            }

            // Reset so that a previous cancel does not make this download's completion take the
            // cancel branch.
            cancelled = false;
            client = new WebClient();
            client.DownloadFileAsync(new Uri(uri), savePath + "/" + fileName);
            downloading = true;

            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += DownloadFileCompleted;
        }

        // Update is called once per frame
        void Update()
        {
            // Polls state set by the callbacks: it shows progress while downloading, reacts once
            // to finished, and shows unpack progress while the bundle loads.
            if (downloading)
            {
                if (loadingScreen != null)
                {
                    // progress is a percentage, so it is scaled to 0 to 1; for example, 45 becomes
                    // 0.45.
                    loadingScreen.UpdateProgress(progress/100f);
                }
                
                if (progressText != null)
                {
                    progressText.text = progress.ToString() + "% ";
                }
                    
                if (showBytes && bytesText != null)
                {
                    bytesText.text = "Recieved : " + bytes + " kb";
                }
            }
            if (finished)
            {
                // A cancelled download only resets the texts and clears finished; no bundle load
                // follows.
                if ((cancelled))
                {
                    if (bytesText != null)
                    {
                        bytesText.text = "Canceled";
                    }
                        
                    if (progressText != null)
                    {
                        progressText.text = "0 %";
                    }
                        
                    finished = false;
                }
                else
                {
                    // When the bundle is going to be loaded, the finished button waits for
                    // FinishLoading instead.
                    if (!loadBundle)
                    {
                        if (finishedButton != null && !finishedButton.activeSelf)
                        {
                            finishedButton.SetActive(true);
                            if (downloadButton != null)
                            {
                                downloadButton.SetActive(false);
                            }
                            if (downloadFrame != null)
                            {
                                downloadFrame.SetActive(false);
                            }
                        }
                    }
                    if (bytesText != null)
                    {
                        bytesText.text = "Recieved : Completed";
                    }
                    if (progressText != null)
                    {
                        progressText.text = "100 %";
                    }
                    
                    // Cleared so that this branch runs once per completion.
                    finished = false;

                    // IsDownloaded checks again that the file exists before loading it.
                    if (loadBundle && currentDLC != null && currentDLC.IsDownloaded)
                    {
                        StartCoroutine(LoadCurrentBundle());
                    }
                }
            }

            if (loadingBundle)
            {
                if (loadingScreen != null)
                {
                    loadingScreen.UpdateProgress(bundleRequest.progress);
                }
                
                if (progressText != null)
                {
                    // Truncated to a whole percent; for example, progress 0.456 shows 45%.
                    int bundleProgress = (int)(bundleRequest.progress * 100f);
                    progressText.text = bundleProgress.ToString() + "% ";
                }
                    
                if (showBytes && bytesText != null)
                {
                    bytesText.text = "Unpacking...";
                }
            }
        }

        /// <summary>
        /// Runs when the WebClient finishes. Cancel and error both delete the partial file. Only
        /// cancel and success set finished for Update to handle; the error branch re-shows the
        /// download button and raises onError directly.
        /// </summary>
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (cancelled == true)
            {
                Debug.Log("Canceled");
                File.Delete(Path.Combine(savePath, fileName));
                downloading = false;
                finished = true; //true
            }
            else if (e.Error == null)
            {
                Debug.Log("Completed");
                downloading = false;
                finished = true; //true

                if (onDownloaded != null)
                {
                    onDownloaded.Invoke();
                }
            }
            else
            {
                Debug.Log("Download error! Info: " + e.Error.ToString());
                downloading = false;
                File.Delete(Path.Combine(savePath, fileName));
                if(downloadButton != null)
                {
                    downloadButton.SetActive(true);
                }
                if (onError != null)
                {
                    onError.Invoke();
                }
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progress = e.ProgressPercentage;
            // Integer division by 1000: 2,500,000 of 10,000,000 bytes gives "2500 / 10000", which
            // Update shows in kb.
            bytes = (e.BytesReceived / 1000) + " / " + (e.TotalBytesToReceive / 1000);
        }

        private bool cancelled;
        private WebClient client;

        /// <summary>
        /// Sets cancelled before CancelAsync so the completion handler takes the cancel branch and
        /// deletes the partial file; the download button comes back for a retry.
        /// </summary>
        public void CancelDownload()
        {
            cancelled = true;
            if (client != null)
            {

                client.CancelAsync();
            }
            if(downloadButton != null)
            {
                downloadButton.SetActive(true);
            }
        }

        /// <summary>
        /// Disabling the object cancels a running download the same way, without touching the
        /// buttons.
        /// </summary>
        private void OnDisable()
        {
            cancelled = true;
            if (client != null)
            {
                client.CancelAsync();
            }
        }

        /// <summary>
        /// Loads the downloaded file asynchronously, and loadingBundle makes Update show its
        /// progress meanwhile. A null result raises onError and skips FinishLoading.
        /// </summary>
        private IEnumerator LoadCurrentBundle()
        {
            bundleRequest = AssetBundle.LoadFromFileAsync(currentDLC.Path);
            loadingBundle = true;
            
            yield return bundleRequest;

            currentDLC.AssetBundle = bundleRequest.assetBundle;
            if (currentDLC.AssetBundle == null)
            {
                Debug.Log("Failed to load bundle " + currentDLC.Name);
                loadingBundle = false;
                onError?.Invoke();
                yield break;
            }
            loadingBundle = false;
            
            FinishLoading();
        }

        /// <summary>
        /// Sets every display to its completed state, swaps the buttons and raises onBundleLoaded,
        /// the point where a successful load is reported.
        /// </summary>
        private void FinishLoading()
        {
            if (loadingScreen != null)
            {
                loadingScreen.UpdateProgress(1);
            }
            if (progressText != null)
            {
                progressText.text = "100% ";
            }

            if (showBytes && bytesText != null)
            {
                bytesText.text = "Completed!";
            }
            if (finishedButton != null)
            {
                finishedButton.SetActive(true);
            }
            
            if (downloadButton != null)
            {
                downloadButton.SetActive(false);
            }
            if (downloadFrame != null)
            {
                downloadFrame.SetActive(false);
            }

            if (onBundleLoaded != null)
            {
                onBundleLoaded.Invoke();
            }
        }
    }
}
